// Stand-in for MvvmCross 4 (MvvmCross.Platform.Core): the main-thread dispatcher, posting to the phone's UI thread.
using System;
using StandIn;

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }

    public class MvxMainThreadDispatcher : MvxSingleton<IMvxMainThreadDispatcher>, IMvxMainThreadDispatcher
    {
        public virtual bool RequestMainThreadAction(Action action)
        {
            MainLoop.Run(action);
            return true;
        }
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        // The dispatcher made last (the Android half's, or a default one made on first use).
        public IMvxMainThreadDispatcher Dispatcher => MvxSingleton<IMvxMainThreadDispatcher>.Instance ?? new MvxMainThreadDispatcher();

        protected void InvokeOnMainThread(Action action)
        {
            Dispatcher.RequestMainThreadAction(action);
        }
    }
}

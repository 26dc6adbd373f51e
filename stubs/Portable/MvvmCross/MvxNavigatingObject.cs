// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): navigation (ShowViewModel, ChangePresentation) and its hints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    // Requests and hints go to the IMvxViewDispatcher registered in the IoC (the Android half's); without one they fail.
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        // Parameters given as an object (usually anonymous) travel as its public properties, as invariant strings.
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            var data = parameterValuesObject as IDictionary<string, string>;
            if (data == null && parameterValuesObject != null)
            {
                data = parameterValuesObject.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .ToDictionary(p => p.Name, p => ToInvariantString(p.GetValue(parameterValuesObject)));
            }
            return ShowViewModel<TViewModel>(new MvxBundle(data), presentationBundle, requestedBy);
        }

        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            IMvxViewDispatcher viewDispatcher;
            // The real class gets the view dispatcher by casting the main-thread dispatcher
            // singleton, not from the IoC.
            return Mvx.TryResolve(out viewDispatcher)
                && viewDispatcher.ShowViewModel(new MvxViewModelRequest(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy));
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            IMvxViewDispatcher viewDispatcher;
            return Mvx.TryResolve(out viewDispatcher) && viewDispatcher.ChangePresentation(hint);
        }

        static string ToInvariantString(object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

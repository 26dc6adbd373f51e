// Stand-in for Android's fragment machinery, shared by the platform (Android.App) and support (Android.Support.V4.App)
// fragments: a fragment manager holds its activity's fragments, runs transactions at once (with a back stack), and
// moves each fragment through its lifecycle as far as its host activity has gone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace StandIn.Droid
{
    public abstract class FragmentCore : Java.Lang.Object
    {
        // 0 not created, 1 created with its view, 2 started, 3 resumed.
        internal int Level { get; private set; }

        internal Activity Host { get; set; }

        internal ViewGroup Container { get; set; }

        internal int ContainerId { get; set; }

        public int Id { get; internal set; }

        public string Tag { get; internal set; }

        public View View { get; private set; }

        public bool IsAdded => Host != null;

        public Resources Resources => Host.Resources;

        public void StartActivity(Intent intent)
        {
            Host.StartActivity(intent);
        }

        public virtual void OnAttach(Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        internal virtual void CreateView()
        {
            // A container id with no matching view leaves the fragment's view unattached here;
            // Android throws IllegalArgumentException when it finds no view for the id.
            var container = Container ?? (ContainerId == 0 ? null : Host.FindViewById(ContainerId) as ViewGroup);
            View = OnCreateView(new LayoutInflater(Host), container, null);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, null);
            }
        }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }

        internal void MoveTo(int level)
        {
            while (Level < level)
            {
                switch (Level)
                {
                    case 0:
                        OnAttach(Host);
                        OnCreate(null);
                        CreateView();
                        OnActivityCreated(null);
                        break;
                    case 1:
                        OnStart();
                        break;
                    case 2:
                        OnResume();
                        break;
                }
                Level++;
            }
            while (Level > level)
            {
                switch (Level)
                {
                    case 3:
                        OnPause();
                        break;
                    case 2:
                        OnStop();
                        break;
                    case 1:
                        DestroyView();
                        OnDestroy();
                        OnDetach();
                        break;
                }
                Level--;
            }
        }
    }

    public abstract class FragmentManagerCore : Java.Lang.Object
    {
        readonly List<FragmentCore> _added = new List<FragmentCore>();

        protected FragmentManagerCore(Activity host)
        {
            Host = host;
        }

        internal Activity Host { get; }

        internal IReadOnlyList<FragmentCore> Added => _added;

        static int LevelOf(ActivityState state)
        {
            switch (state)
            {
                case ActivityState.Created:
                case ActivityState.Stopped:
                    return 1;
                case ActivityState.Started:
                case ActivityState.Paused:
                    return 2;
                case ActivityState.Resumed:
                    return 3;
                default:
                    return 0;
            }
        }

        internal void Move(ActivityState state)
        {
            foreach (var fragment in _added.ToArray())
            {
                fragment.MoveTo(LevelOf(state));
            }
        }

        internal void Add(FragmentCore fragment, ViewGroup container, int containerId, string tag)
        {
            fragment.Host = Host;
            fragment.Container = container;
            fragment.ContainerId = containerId;
            fragment.Id = fragment.Id == 0 ? containerId : fragment.Id;
            fragment.Tag = tag ?? fragment.Tag;
            _added.Add(fragment);
            fragment.MoveTo(LevelOf(Host.State));
        }

        internal void Remove(FragmentCore fragment)
        {
            if (_added.Remove(fragment))
            {
                fragment.MoveTo(0);
                fragment.Host = null;
            }
        }

        protected FragmentCore FindById(int id) => _added.LastOrDefault(f => f.Id == id);

        protected FragmentCore FindByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);
    }

    public abstract class FragmentTransactionCore : Java.Lang.Object
    {
        readonly FragmentManagerCore _manager;
        readonly List<(int, FragmentCore, string)> _added = new List<(int, FragmentCore, string)>();

        protected FragmentTransactionCore(FragmentManagerCore manager)
        {
            _manager = manager;
        }

        protected void Queue(int containerId, FragmentCore fragment, string tag)
        {
            _added.Add((containerId, fragment, tag));
        }

        /// <summary>
        /// Commit adds the queued fragments before returning and always gives 0. Android only
        /// schedules the transaction on the main thread, and returns a back-stack entry id, or a
        /// negative number when the transaction is not added to the back stack.
        /// </summary>
        public int Commit()
        {
            foreach (var (containerId, fragment, tag) in _added)
            {
                _manager.Add(fragment, null, containerId, tag);
            }
            return 0;
        }
    }
}

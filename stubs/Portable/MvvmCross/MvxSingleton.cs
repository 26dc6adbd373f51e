// Stand-in for MvvmCross 4 (MvvmCross.Platform.Core): MvxSingleton, one instance per interface.
using System;
using System.Collections.Generic;

namespace MvvmCross.Platform.Core
{
    public abstract class MvxSingleton
    {
        static readonly List<Action> _clearers = new List<Action>();

        public static void ClearAllSingletons()
        {
            lock (_clearers)
            {
                foreach (var clear in _clearers)
                {
                    clear();
                }
                _clearers.Clear();
            }
        }

        protected static void AddClearer(Action clear)
        {
            lock (_clearers)
            {
                _clearers.Add(clear);
            }
        }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        protected MvxSingleton()
        {
            // A second instance replaces the first here, whereas MvvmCross throws when a second
            // instance is created.
            Instance = this as TInterface;
            AddClearer(() => Instance = null);
        }

        public static TInterface Instance { get; private set; }
    }
}

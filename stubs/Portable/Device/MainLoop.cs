// Stand-in for the phone's UI thread (Android's main Looper). The device (stubs/AndroidHost) runs it on its own
// thread and settles it after each command; until a device runs it, posted work runs at once on the caller's thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
    public static class MainLoop
    {
        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static Thread _thread;
        static DateTime _lastPost = DateTime.MinValue;

        public static bool IsRunning => _thread != null;

        public static bool IsMainThread => _thread == null || Thread.CurrentThread == _thread;

        // Makes the calling thread the UI thread, with a synchronization context that posts to it.
        public static void Attach()
        {
            _thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainLoopSynchronizationContext());
        }

        public static void Post(Action action)
        {
            if (_thread == null)
            {
                action();
                return;
            }
            lock (_lock)
            {
                _queue.Enqueue(action);
                _lastPost = DateTime.UtcNow;
                Monitor.PulseAll(_lock);
            }
        }

        // Runs the action now when called on the UI thread, else posts it.
        public static void Run(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        // Runs queued work on the UI thread until nothing has been posted for quietMilliseconds, or maxMilliseconds pass.
        public static void Settle(int quietMilliseconds = 200, int maxMilliseconds = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMilliseconds);
            while (DateTime.UtcNow < end)
            {
                Action next = null;
                lock (_lock)
                {
                    if (_queue.Count > 0)
                    {
                        next = _queue.Dequeue();
                    }
                    else
                    {
                        var quietUntil = _lastPost.AddMilliseconds(quietMilliseconds);
                        var now = DateTime.UtcNow;
                        if (now >= quietUntil)
                        {
                            return;
                        }
                        Monitor.Wait(_lock, quietUntil - now);
                        continue;
                    }
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Device.Log("Crash", e.ToString());
                }
            }
        }

        class MainLoopSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainLoop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                }
                else
                {
                    using (var done = new ManualResetEventSlim())
                    {
                        MainLoop.Post(() => { try { d(state); } finally { done.Set(); } });
                        done.Wait();
                    }
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

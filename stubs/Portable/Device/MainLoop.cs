// Stand-in for the phone's UI thread (Android's main Looper). The device (stubs/AndroidHost) runs it on its own
// thread and settles it after each command; until a device runs it, posted work runs at once on the caller's thread.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Threading;

namespace StandIn
{
    public static class MainLoop
    {
        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static Thread _thread;
        static int _operations;
        static int _requests;
        static HttpRequests _http;

        // ThreadPool.PendingWorkItemCount of the .NET the device runs on (netstandard2.0 does not name it).
        static readonly Func<long> PendingWork = (Func<long>)typeof(ThreadPool).GetProperty("PendingWorkItemCount")?.GetMethod.CreateDelegate(typeof(Func<long>)) ?? (() => 0);

        static bool PoolBusy
        {
            get
            {
                ThreadPool.GetMaxThreads(out var workers, out var ports);
                ThreadPool.GetAvailableThreads(out var idleWorkers, out var idlePorts);
                return PendingWork() > 0 || idleWorkers < workers;
            }
        }

        public static bool IsMainThread => _thread == null || Thread.CurrentThread == _thread;

        // Makes the calling thread the UI thread, with a synchronization context that posts to it.
        public static void Attach()
        {
            _thread = Thread.CurrentThread;
            _http = new HttpRequests();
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

        // Runs queued work on the UI thread until it has been idle for quietMilliseconds, or maxMilliseconds pass.
        // Idle: nothing queued, no async void method of the UI thread still running (a command awaiting a delay), no
        // HTTP request waiting for its answer, no work waiting for or running on the thread pool (file reads, timer
        // callbacks). The quiet period counts from the last moment it was busy, so a timer posting less often than
        // that does not hold the settle.
        public static void Settle(int quietMilliseconds = 200, int maxMilliseconds = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMilliseconds);
            var busyAt = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                Action next = null;
                lock (_lock)
                {
                    if (_queue.Count > 0)
                    {
                        next = _queue.Dequeue();
                    }
                    else if (_operations > 0 || _requests > 0 || PoolBusy)
                    {
                        busyAt = DateTime.UtcNow;
                        Monitor.Wait(_lock, 10);
                        continue;
                    }
                    else
                    {
                        var quietUntil = busyAt.AddMilliseconds(quietMilliseconds);
                        var now = DateTime.UtcNow;
                        if (now >= quietUntil)
                        {
                            return;
                        }
                        var until = quietUntil < end ? quietUntil : end;
                        Monitor.Wait(_lock, until > now ? until - now : TimeSpan.Zero);
                        continue;
                    }
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                busyAt = DateTime.UtcNow;
            }
        }

        // An exception the app let out on the UI thread: one line in the device log, as Android's crash report.
        public static void Crash(Exception e)
        {
            while ((e is System.Reflection.TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            var frame = e.StackTrace?.Split('\n')[0].Trim();
            Device.Log("Crash", e.GetType().FullName + ": " + e.Message.Replace('\n', ' ') + (frame == null ? "" : " " + frame));
        }

        // Counts the HTTP requests in flight, from the runtime's "System.Net.Http" events.
        class HttpRequests : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http")
                {
                    EnableEvents(source, EventLevel.Informational);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart")
                {
                    Interlocked.Increment(ref _requests);
                }
                else if (e.EventName == "RequestStop")
                {
                    Interlocked.Decrement(ref _requests);
                }
            }
        }

        class MainLoopSynchronizationContext : SynchronizationContext
        {
            // async void methods started on the UI thread (commands, event handlers): Settle waits for them.
            public override void OperationStarted() => Interlocked.Increment(ref _operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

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

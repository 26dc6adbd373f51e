// Stand-in for Nito.AsyncEx 4 (NotifyTaskCompletion): a task's completion reported through INotifyPropertyChanged.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using StandIn;

namespace Nito.AsyncEx
{
    public interface INotifyTaskCompletion : INotifyPropertyChanged
    {
        Task Task { get; }
        bool IsCompleted { get; }
        bool IsSuccessfullyCompleted { get; }
        bool IsFaulted { get; }
        AggregateException Exception { get; }
        string ErrorMessage { get; }
    }

    public interface INotifyTaskCompletion<TResult> : INotifyTaskCompletion
    {
        TResult Result { get; }
    }

    public static class NotifyTaskCompletion
    {
        public static INotifyTaskCompletion Create(Task task)
        {
            return new TaskNotifier<object>(task);
        }

        public static INotifyTaskCompletion Create(Func<Task> asyncAction)
        {
            return Create(asyncAction());
        }

        public static INotifyTaskCompletion<TResult> Create<TResult>(Func<Task<TResult>> asyncAction)
        {
            return new TaskNotifier<TResult>(asyncAction());
        }

        class TaskNotifier<TResult> : INotifyTaskCompletion<TResult>
        {
            public TaskNotifier(Task task)
            {
                Task = task;
                if (!task.IsCompleted)
                {
                    var context = SynchronizationContext.Current;
                    task.ContinueWith(t =>
                    {
                        var observed = t.Exception;
                        if (context != null)
                        {
                            context.Post(state => RaiseCompleted(), null);
                        }
                        else
                        {
                            // Without a synchronization context, the real class continues on the
                            // current task scheduler instead.
                            MainLoop.Post(RaiseCompleted);
                        }
                    }, TaskScheduler.Default);
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public Task Task { get; }
            public bool IsCompleted => Task.IsCompleted;
            public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;
            public bool IsFaulted => Task.IsFaulted;
            public AggregateException Exception => Task.Exception;
            public string ErrorMessage => Exception?.InnerException?.Message;
            public TResult Result => IsSuccessfullyCompleted && Task is Task<TResult> ? ((Task<TResult>)Task).Result : default(TResult);

            void RaiseCompleted()
            {
                // A cancelled task takes the second list; the real class also raises Status and
                // IsNotCompleted, and IsCanceled for a cancelled task.
                var names = IsFaulted ? new[] { "IsCompleted", "IsFaulted", "Exception", "ErrorMessage" }
                    : new[] { "IsCompleted", "IsSuccessfullyCompleted", "Result" };
                foreach (var name in names)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}

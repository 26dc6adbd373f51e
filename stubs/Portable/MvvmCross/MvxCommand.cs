// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): MvxCommand and MvxCommand<T>.
using System;
using System.Globalization;
using System.Windows.Input;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// Commands run their action only when CanExecute allows it, and a missing canExecute counts as
    /// true. CanExecuteChanged is raised through the main-thread dispatcher. The generic command
    /// turns a null parameter into default(T) and converts one of another type with
    /// Convert.ChangeType.
    /// </summary>
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public abstract class MvxCommandBase : MvxMainThreadDispatchingObject
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        public void Execute()
        {
            Execute(null);
        }
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        readonly Action<T> _execute;
        readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(ToT(parameter));
        }

        public bool CanExecute(T parameter)
        {
            return CanExecute((object)parameter);
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(ToT(parameter));
            }
        }

        public void Execute(T parameter)
        {
            Execute((object)parameter);
        }

        public void Execute()
        {
            Execute(null);
        }

        // A binding may hand the parameter as text ("3"); it is converted to T as MvvmCross does.
        static T ToT(object parameter)
        {
            if (parameter == null || parameter is T)
            {
                return parameter == null ? default(T) : (T)parameter;
            }
            return (T)Convert.ChangeType(parameter, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

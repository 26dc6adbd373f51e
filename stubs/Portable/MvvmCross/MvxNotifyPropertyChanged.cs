// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): INotifyPropertyChanged raised on the main thread.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body as UnaryExpression;
            var member = (MemberExpression)(body != null ? body.Operand : property.Body);
            RaisePropertyChanged(member.Member.Name);
        }

        public virtual void RaisePropertyChanged(string whichProperty = "")
        {
            var args = new PropertyChangedEventArgs(whichProperty);
            // Always dispatched; the real class can be set to raise on the calling thread.
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, args));
        }
    }
}

// Stand-in for MvvmCross 4's binding context (MvvmCross.Binding, .BindingContext): the data context of a view and its bindings.
using System.Collections.Generic;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Binding
{
    /// <summary>
    /// Lacks MvvmCross's OneWayToSource mode, so parsing "Mode=OneWayToSource" throws.
    /// </summary>
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public interface IMvxBindingContext
    {
        object DataContext { get; set; }

        void RegisterBinding(object target, MvxFullBinding binding);

        void ClearAllBindings();
    }

    // Each binding follows the context's DataContext: a new data context re-reads every source.
    public class MvxBindingContext : IMvxBindingContext
    {
        readonly List<MvxFullBinding> _bindings = new List<MvxFullBinding>();
        object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (ReferenceEquals(_dataContext, value))
                {
                    return;
                }
                _dataContext = value;
                foreach (var binding in _bindings.ToArray())
                {
                    binding.DataContext = value;
                }
            }
        }

        public void RegisterBinding(object target, MvxFullBinding binding)
        {
            _bindings.Add(binding);
            binding.DataContext = _dataContext;
        }

        public void ClearAllBindings()
        {
            foreach (var binding in _bindings)
            {
                binding.Dispose();
            }
            _bindings.Clear();
        }
    }
}

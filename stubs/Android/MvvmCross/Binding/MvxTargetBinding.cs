// Stand-in for MvvmCross 4's Android target bindings (MvvmCross.Binding.Droid.Target): what a binding sets on a view, and reads back.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;
using StandIn;

namespace MvvmCross.Binding.Droid.Target
{
    public class MvxTargetBinding : IDisposable
    {
        Action<object> _setValue;
        Action _dispose;

        MvxTargetBinding(Type targetType, Action<object> setValue)
        {
            TargetType = targetType;
            _setValue = setValue;
        }

        public Type TargetType { get; }

        public bool CanUpdateSource { get; private set; }

        public event Action<object> ValueChanged;

        public void SetValue(object value)
        {
            _setValue(ConvertTo(value, TargetType));
        }

        public void Dispose()
        {
            _dispose?.Invoke();
        }

        public static MvxTargetBinding Create(object target, string name, object commandParameter)
        {
            var view = target as View;
            switch (name)
            {
                case "Text" when target is TextView text:
                    var textBinding = new MvxTargetBinding(typeof(string), v => text.Text = (string)v);
                    if (target is EditText)
                    {
                        textBinding.Follow<TextChangedEventArgs>(h => text.TextChanged += h, h => text.TextChanged -= h, e => true, () => text.Text);
                    }
                    return textBinding;
                case "Hint" when target is TextView hinted:
                    return new MvxTargetBinding(typeof(string), v => hinted.Hint = (string)v);
                case "Visible" when view != null:
                case "Hidden" when view != null:
                    var hidden = name == "Hidden";
                    return new MvxTargetBinding(typeof(bool), v => view.Visibility = (bool)v != hidden ? ViewStates.Visible : ViewStates.Gone);
                case "Visibility" when view != null:
                    return new MvxTargetBinding(typeof(ViewStates), v => view.Visibility = (ViewStates)v);
                case "Checked" when target is CompoundButton button:
                    var checkedBinding = new MvxTargetBinding(typeof(bool), v => button.Checked = (bool)v);
                    checkedBinding.Follow<CompoundButton.CheckedChangeEventArgs>(h => button.CheckedChange += h, h => button.CheckedChange -= h, e => true, () => button.Checked);
                    return checkedBinding;
                case "Progress" when target is ProgressBar bar:
                    var progressBinding = new MvxTargetBinding(typeof(int), v => bar.Progress = (int)v);
                    if (target is SeekBar seekBar)
                    {
                        progressBinding.Follow<SeekBar.ProgressChangedEventArgs>(h => seekBar.ProgressChanged += h, h => seekBar.ProgressChanged -= h, e => e.FromUser, () => seekBar.Progress);
                    }
                    return progressBinding;
                case "Click" when view != null:
                case "LongClick" when view != null:
                    return Command(view, name == "LongClick", commandParameter);
            }
            var property = MvxSourcePath.FindProperty(target.GetType(), name);
            if (property != null && property.GetSetMethod() != null)
            {
                return new MvxTargetBinding(property.PropertyType, v => property.SetValue(target, v));
            }
            var method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 1);
            if (method != null)
            {
                return new MvxTargetBinding(method.GetParameters()[0].ParameterType, v => method.Invoke(target, new[] { v }));
            }
            Mvx.Trace("MvxBind: {0} has no target {1}", target.GetType().Name, name);
            return new MvxTargetBinding(typeof(object), v => { });
        }

        void Follow<TArgs>(Action<EventHandler<TArgs>> add, Action<EventHandler<TArgs>> remove, Func<TArgs, bool> byUser, Func<object> read)
        {
            EventHandler<TArgs> handler = (sender, e) =>
            {
                if (byUser(e))
                {
                    ValueChanged?.Invoke(read());
                }
            };
            add(handler);
            _dispose = () => remove(handler);
            CanUpdateSource = true;
        }

        // A tap runs the command (with the binding's CommandParameter, or the value its path has then) if it can execute;
        // a Click binding also keeps the view enabled as the command's CanExecute says.
        static MvxTargetBinding Command(View view, bool longClick, object commandParameter)
        {
            ICommand command = null;
            Func<object> parameter = () => commandParameter is Func<object> read ? read() : commandParameter;
            EventHandler refreshEnabled = (sender, e) => MainLoop.Run(() => view.Enabled = command != null && command.CanExecute(parameter()));
            var binding = new MvxTargetBinding(typeof(ICommand), v =>
            {
                if (command != null)
                {
                    command.CanExecuteChanged -= refreshEnabled;
                }
                command = v as ICommand;
                if (command != null && !longClick)
                {
                    command.CanExecuteChanged += refreshEnabled;
                }
                if (!longClick)
                {
                    refreshEnabled(null, EventArgs.Empty);
                }
            });
            EventHandler click = (sender, e) =>
            {
                if (command != null && command.CanExecute(parameter()))
                {
                    command.Execute(parameter());
                }
            };
            EventHandler<View.LongClickEventArgs> longClickHandler = (sender, e) =>
            {
                click(sender, e);
                e.Handled = true;
            };
            if (longClick)
            {
                view.LongClick += longClickHandler;
            }
            else
            {
                view.Click += click;
            }
            binding._dispose = () =>
            {
                view.Click -= click;
                view.LongClick -= longClickHandler;
                if (command != null)
                {
                    command.CanExecuteChanged -= refreshEnabled;
                }
            };
            return binding;
        }

        // The value as the target (or, written back, the source) takes it: MvxColor and MvxVisibility become Android's
        // Color (or its int) and ViewStates, bool and ViewStates convert both ways, other values convert by type.
        internal static object ConvertTo(object value, Type type)
        {
            if (value is MvxColor color)
            {
                value = color.ARGB;
            }
            else if (value is MvxVisibility visibility)
            {
                value = visibility == MvxVisibility.Visible ? ViewStates.Visible : ViewStates.Gone;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            if (type == typeof(Color) && value is int argb)
            {
                return new Color(argb);
            }
            if (type == typeof(int) && value is Color androidColor)
            {
                return (int)androidColor;
            }
            if (type == typeof(ViewStates) && value is bool visible)
            {
                return visible ? ViewStates.Visible : ViewStates.Gone;
            }
            if (type == typeof(bool) && value is ViewStates states)
            {
                return states == ViewStates.Visible;
            }
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return value is string text ? Enum.Parse(underlying, text, true) : Enum.ToObject(underlying, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
            {
                return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            }
            return value;
        }
    }
}

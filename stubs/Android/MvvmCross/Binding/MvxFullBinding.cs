// Stand-in for MvvmCross 4's bindings (MvvmCross.Binding.Bindings): a source path followed through its changes, set on its target.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform;
using StandIn;

namespace MvvmCross.Binding.Bindings
{
    public class MvxFullBinding : IDisposable
    {
        readonly MvxBindingDescription _description;
        readonly MvxTargetBinding _target;
        readonly MvxSourcePath _source;
        object _dataContext;
        bool _updatingTarget;
        bool _updatingSource;
        bool _disposed;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            _description = description;
            var parameterPath = description.CommandParameter as MvxSourcePath;
            Func<object> parameter = () => parameterPath.Read(_dataContext) is var value && value != MvxSourcePath.Missing && value != MvxSourcePath.Unset ? value : null;
            _target = MvxTargetBinding.Create(target, description.TargetName, parameterPath == null ? description.CommandParameter : parameter);
            _source = new MvxSourcePath(description.SourcePath, description.Mode != MvxBindingMode.OneTime, () => MainLoop.Run(UpdateTarget));
            if (_target.CanUpdateSource && (description.Mode == MvxBindingMode.Default || description.Mode == MvxBindingMode.TwoWay))
            {
                _target.ValueChanged += UpdateSource;
            }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                MainLoop.Run(UpdateTarget);
            }
        }

        // A path missing on the source leaves the target alone; a broken path or a failing getter or converter sets
        // the FallbackValue (else the target type's default), as MvvmCross does.
        void UpdateTarget()
        {
            if (_disposed || _dataContext == null)
            {
                return;
            }
            var value = _source.Read(_dataContext);
            if (value == MvxSourcePath.Missing || _updatingSource)
            {
                return;
            }
            if (value != MvxSourcePath.Unset && _description.Converter != null)
            {
                try
                {
                    value = _description.Converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                catch (Exception e)
                {
                    Mvx.Trace("MvxBind: converting {0} for {1} failed: {2}", _description.SourcePath, _description.TargetName, e.Message);
                    value = MvxSourcePath.Unset;
                }
            }
            _updatingTarget = true;
            try
            {
                _target.SetValue(value == MvxSourcePath.Unset ? _description.FallbackValue : value);
            }
            catch (Exception e)
            {
                Mvx.Trace("MvxBind: setting {0} failed: {1}", _description.TargetName, (e.InnerException ?? e).Message);
            }
            finally
            {
                _updatingTarget = false;
            }
        }

        void UpdateSource(object value)
        {
            if (_updatingTarget || _disposed || _dataContext == null)
            {
                return;
            }
            _updatingSource = true;
            try
            {
                if (_description.Converter != null)
                {
                    value = _description.Converter.ConvertBack(value, _source.ValueType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                }
                _source.Write(_dataContext, value);
            }
            catch (Exception e)
            {
                Mvx.Trace("MvxBind: writing {0} back failed: {1}", _description.SourcePath, (e.InnerException ?? e).Message);
            }
            finally
            {
                _updatingSource = false;
            }
        }

        public void Dispose()
        {
            _disposed = true;
            _source.Dispose();
            _target.Dispose();
        }
    }

    // "Gear.Name", "SplitList[0]": each step is re-read, and re-subscribed, whenever one of them changes.
    public class MvxSourcePath : IDisposable
    {
        public static readonly object Missing = new object();
        public static readonly object Unset = new object();

        readonly List<object> _steps = new List<object>();
        readonly bool _observe;
        readonly Action _changed;
        readonly List<Action> _unsubscribers = new List<Action>();

        public MvxSourcePath(string path, bool observe, Action changed)
        {
            _observe = observe;
            _changed = changed;
            var name = new StringBuilder();
            for (var i = 0; i < path.Length; i++)
            {
                var c = path[i];
                if (c != '.' && c != '[')
                {
                    name.Append(c);
                    continue;
                }
                AddName(name);
                if (c == '[')
                {
                    var end = path.IndexOf(']', i);
                    var key = path.Substring(i + 1, end - i - 1).Trim().Trim('\'', '"');
                    int index;
                    _steps.Add(new Index(int.TryParse(key, out index) ? index : (object)key));
                    i = end;
                }
            }
            AddName(name);
        }

        public Type ValueType { get; private set; } = typeof(object);

        void AddName(StringBuilder name)
        {
            if (name.ToString().Trim().Length > 0)
            {
                _steps.Add(name.ToString().Trim());
            }
            name.Clear();
        }

        public object Read(object root)
        {
            Unsubscribe();
            var current = root;
            foreach (var step in _steps)
            {
                if (current == null)
                {
                    return Unset;
                }
                Subscribe(current, step);
                current = Get(current, step);
                if (current == Missing || current == Unset)
                {
                    return current;
                }
            }
            return current;
        }

        public void Write(object root, object value)
        {
            var current = root;
            foreach (var step in _steps.Take(_steps.Count - 1))
            {
                current = current == null ? Unset : Get(current, step);
                if (current == Missing || current == Unset || current == null)
                {
                    return;
                }
            }
            var last = _steps.LastOrDefault() as string;
            var property = last == null ? null : FindProperty(current.GetType(), last);
            if (property != null && property.GetSetMethod() != null)
            {
                property.SetValue(current, MvxTargetBinding.ConvertTo(value, property.PropertyType));
            }
        }

        object Get(object current, object step)
        {
            var name = step as string;
            if (name != null)
            {
                var property = FindProperty(current.GetType(), name);
                if (property == null || property.GetGetMethod() == null)
                {
                    return Missing;
                }
                ValueType = property.PropertyType;
                try
                {
                    return property.GetValue(current);
                }
                catch (TargetInvocationException)
                {
                    return Unset;
                }
            }
            var key = ((Index)step).Key;
            ValueType = typeof(object);
            if (current is IList list && key is int position)
            {
                return position >= 0 && position < list.Count ? list[position] : Unset;
            }
            if (current is IDictionary dictionary)
            {
                return dictionary.Contains(key) ? dictionary[key] : Unset;
            }
            var indexer = current.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
            if (indexer == null)
            {
                return Missing;
            }
            try
            {
                return indexer.GetValue(current, new[] { MvxTargetBinding.ConvertTo(key, indexer.GetIndexParameters()[0].ParameterType) });
            }
            catch (Exception)
            {
                return Unset;
            }
        }

        void Subscribe(object current, object step)
        {
            if (!_observe)
            {
                return;
            }
            var name = step as string ?? "Item[]";
            if (current is INotifyPropertyChanged notifying)
            {
                PropertyChangedEventHandler handler = (sender, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    {
                        _changed();
                    }
                };
                notifying.PropertyChanged += handler;
                _unsubscribers.Add(() => notifying.PropertyChanged -= handler);
            }
            if (step is Index && current is INotifyCollectionChanged collection)
            {
                NotifyCollectionChangedEventHandler handler = (sender, e) => _changed();
                collection.CollectionChanged += handler;
                _unsubscribers.Add(() => collection.CollectionChanged -= handler);
            }
        }

        void Unsubscribe()
        {
            foreach (var unsubscribe in _unsubscribers)
            {
                unsubscribe();
            }
            _unsubscribers.Clear();
        }

        public void Dispose()
        {
            Unsubscribe();
        }

        // The public instance property of that name declared nearest the actual type (a `new` property hides the base's).
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }

        class Index
        {
            public Index(object key)
            {
                Key = key;
            }

            public object Key { get; }
        }
    }
}

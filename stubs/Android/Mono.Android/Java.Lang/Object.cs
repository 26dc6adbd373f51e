// Stand-in for java.lang.Object as Xamarin.Android binds it: the base of every Android object; it also boxes the
// int/double/string/bool values that Java.Lang.Integer, Double, String and Boolean would carry.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Handle is always zero and Dispose does nothing, so no Java peer stands behind these objects.
    /// A boxed value prints with invariant culture, and unboxing anything not made by the implicit
    /// operators throws InvalidCastException.
    /// </summary>
    public class Object : IJavaObject, IDisposable
    {
        object _value;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return _value == null ? base.ToString() : System.Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        static Object Box(object value) => new Object { _value = value };

        static object Unbox(Object o) => o?._value ?? throw new InvalidCastException("not a boxed value");

        public static implicit operator Object(int value) => Box(value);
        public static implicit operator Object(float value) => Box(value);
        public static implicit operator Object(double value) => Box(value);
        public static implicit operator Object(bool value) => Box(value);
        public static implicit operator Object(string value) => value == null ? null : Box(value);

        public static explicit operator int(Object o) => System.Convert.ToInt32(Unbox(o), CultureInfo.InvariantCulture);
        public static explicit operator float(Object o) => System.Convert.ToSingle(Unbox(o), CultureInfo.InvariantCulture);
        public static explicit operator double(Object o) => System.Convert.ToDouble(Unbox(o), CultureInfo.InvariantCulture);
        public static explicit operator bool(Object o) => System.Convert.ToBoolean(Unbox(o), CultureInfo.InvariantCulture);
    }

    public interface ICharSequence
    {
    }

    public class String : Object, ICharSequence
    {
        readonly string _text;

        public String(string text)
        {
            _text = text;
        }

        public override string ToString() => _text;
    }
}

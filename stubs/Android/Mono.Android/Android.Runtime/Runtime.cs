// Stand-in for Xamarin.Android's Android.Runtime: the Java-object interface, binding attributes and the JNI entry
// points the app touches (no Java VM here, so JNI calls do nothing).
using System;

namespace Android.Runtime
{
    /// <summary>
    /// JavaCast here is a plain C# cast, so it fails where Xamarin would wrap the Java object in
    /// the target binding type.
    /// </summary>
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public struct JValue
    {
        public JValue(bool value)
        {
        }
    }

    public static class JNIEnv
    {
        public static IntPtr GetObjectClass(IntPtr jobject) => IntPtr.Zero;

        public static IntPtr GetMethodID(IntPtr jclass, string name, string signature) => IntPtr.Zero;

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
        }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return (TResult)instance;
        }
    }
}

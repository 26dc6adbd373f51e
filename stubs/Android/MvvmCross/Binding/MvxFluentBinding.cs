// Stand-in for MvvmCross 4's fluent bindings (MvvmCross.Binding.BindingContext): CreateBindingSet, Bind, For, To, WithConversion, Mode, Apply.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Android.Widget;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
        }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget _owner;
        readonly List<(object Target, MvxBindingDescription Description)> _bindings = new List<(object, MvxBindingDescription)>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxBindingDescription { TargetName = DefaultTargetName(childTarget) };
            _bindings.Add((childTarget, description));
            return new MvxFluentBindingDescription<TChildTarget, TSource>(description);
        }

        public void Apply()
        {
            foreach (var (target, description) in _bindings)
            {
                _owner.BindingContext.RegisterBinding(target, new MvxFullBinding(target, description));
            }
            _bindings.Clear();
        }

        static string DefaultTargetName(object target)
        {
            // Only these two types have their own default; every other target gets Text, where
            // MvvmCross looks up the default among names registered for each type.
            return target is CompoundButton ? "Checked" : target is ProgressBar ? "Progress" : "Text";
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        readonly MvxBindingDescription _description;

        public MvxFluentBindingDescription(MvxBindingDescription description)
        {
            _description = description;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            _description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            return For(PathOf(targetProperty.Body));
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePath)
        {
            _description.SourcePath = sourcePath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            return To(PathOf(sourceProperty.Body));
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            return WithConversion(MvxBindingDescription.FindConverter(converterName), converterParameter);
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            _description.Converter = converter;
            _description.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TConverter>(object converterParameter = null)
            where TConverter : IMvxValueConverter, new()
        {
            return WithConversion(new TConverter(), converterParameter);
        }

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
        {
            _description.Mode = mode;
            return this;
        }

        // vm => vm.CurrentInterval.Time is "CurrentInterval.Time"; vm => vm.Splits[0] is "Splits[0]".
        static string PathOf(Expression expression)
        {
            switch (expression)
            {
                case UnaryExpression unary:
                    return PathOf(unary.Operand);
                case MemberExpression member when member.Expression is ParameterExpression:
                    return member.Member.Name;
                case MemberExpression member:
                    return PathOf(member.Expression) + "." + member.Member.Name;
                case MethodCallExpression call when call.Method.Name == "get_Item":
                    return PathOf(call.Object) + "[" + Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke() + "]";
                case BinaryExpression index when index.NodeType == ExpressionType.ArrayIndex:
                    return PathOf(index.Left) + "[" + Expression.Lambda(index.Right).Compile().DynamicInvoke() + "]";
                case ParameterExpression _:
                    return "";
            }
            throw new ArgumentException("Not a property path: " + expression);
        }
    }
}

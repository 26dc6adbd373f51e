// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): the view-model locator (IoC construction, Init, ReloadState, Start).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState);
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            CallCustomInitMethods(viewModel, parameterValues ?? new MvxBundle());
            if (savedState != null)
            {
                CallBundleMethods(viewModel, "ReloadState", savedState);
            }
            viewModel.Start();
            return viewModel;
        }

        protected virtual void CallCustomInitMethods(IMvxViewModel viewModel, IMvxBundle parameterValues)
        {
            CallBundleMethods(viewModel, "Init", parameterValues);
        }

        static void CallBundleMethods(IMvxViewModel viewModel, string methodName, IMvxBundle bundle)
        {
            foreach (var method in viewModel.GetType().GetMethods().Where(m => m.Name == methodName && !m.IsAbstract))
            {
                var parameters = method.GetParameters();
                if (parameters.Length == 1 && parameters[0].ParameterType == typeof(IMvxBundle))
                {
                    method.Invoke(viewModel, new object[] { bundle });
                }
                else
                {
                    // A single parameter of a complex type is filled here by its own name, like
                    // any other parameter, whereas MvvmCross 4 builds such a parameter as an
                    // object from all the bundle's entries.
                    method.Invoke(viewModel, parameters.Select(p => ReadValue(bundle, p)).ToArray());
                }
            }
        }

        static object ReadValue(IMvxBundle bundle, ParameterInfo parameter)
        {
            var type = Nullable.GetUnderlyingType(parameter.ParameterType) ?? parameter.ParameterType;
            string text;
            if (!bundle.Data.TryGetValue(parameter.Name, out text) || text == null)
            {
                if (parameter.HasDefaultValue)
                {
                    return parameter.DefaultValue;
                }
                return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
            }
            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for MvvmCross 4's Android views container, presenter and view dispatcher (MvvmCross.Droid.Views): requests become intents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn.Droid;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewModelRequestTranslator
    {
        Intent GetIntentFor(MvxViewModelRequest request);

        Tuple<Intent, int> GetIntentWithKeyFor(IMvxViewModel existingViewModelToUse, MvxViewModelRequest request);
    }

    public interface IMvxAndroidViewModelLoader
    {
        IMvxViewModel Load(Intent intent, Type viewModelTypeHint);
    }

    public class MvxAndroidViewsContainer : IMvxAndroidViewModelRequestTranslator, IMvxAndroidViewModelLoader
    {
        const string ExtrasKey = "MvxLaunchData";
        const string SubViewModelKey = "MvxSubViewModelKey";

        readonly Assembly _viewAssembly;
        readonly Dictionary<int, IMvxViewModel> _instances = new Dictionary<int, IMvxViewModel>();
        List<Type> _views;

        public MvxAndroidViewsContainer(Assembly viewAssembly)
        {
            _viewAssembly = viewAssembly;
        }

        // The activity whose ViewModel property has the view model's type (the first by name, if several do), else
        // the untyped activity named as the view model less "Model".
        public virtual Type GetViewType(Type viewModelType)
        {
            _views = _views ?? _viewAssembly.GetTypes()
                .Where(t => typeof(Activity).IsAssignableFrom(t) && typeof(IMvxAndroidView).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
            return _views.FirstOrDefault(v => MvxActivityViewExtensions.DeclaredViewModelType(v) == viewModelType)
                ?? _views.FirstOrDefault(v => MvxActivityViewExtensions.DeclaredViewModelType(v) == null && v.Name + "Model" == viewModelType.Name)
                ?? throw new KeyNotFoundException("Could not find view for " + viewModelType);
        }

        public virtual Intent GetIntentFor(MvxViewModelRequest request)
        {
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var intent = new Intent(activity ?? Application.Context, GetViewType(request.ViewModelType));
            intent.PutExtra(ExtrasKey, JsonConvert.SerializeObject(new
            {
                ViewModelType = request.ViewModelType.AssemblyQualifiedName,
                request.ParameterValues,
                request.PresentationValues
            }));
            if (activity == null)
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }
            return intent;
        }

        public Tuple<Intent, int> GetIntentWithKeyFor(IMvxViewModel existingViewModelToUse, MvxViewModelRequest request)
        {
            var intent = GetIntentFor(request);
            var key = _instances.Count == 0 ? 1 : _instances.Keys.Max() + 1;
            _instances[key] = existingViewModelToUse;
            intent.PutExtra(SubViewModelKey, key.ToString());
            return Tuple.Create(intent, key);
        }

        // The view model an intent asks for: a kept instance, else the request in its extras, else (an intent from
        // outside, such as the launcher's or a VIEW intent) the activity's own view-model type.
        public virtual IMvxViewModel Load(Intent intent, Type viewModelTypeHint)
        {
            var key = intent?.GetStringExtra(SubViewModelKey);
            IMvxViewModel existing;
            if (key != null && _instances.TryGetValue(int.Parse(key), out existing))
            {
                _instances.Remove(int.Parse(key));
                return existing;
            }
            var launchData = intent?.GetStringExtra(ExtrasKey);
            MvxViewModelRequest request;
            if (launchData != null)
            {
                var data = JObject.Parse(launchData);
                request = new MvxViewModelRequest
                {
                    ViewModelType = Type.GetType((string)data["ViewModelType"], true),
                    ParameterValues = data["ParameterValues"].ToObject<Dictionary<string, string>>(),
                    PresentationValues = data["PresentationValues"].ToObject<Dictionary<string, string>>()
                };
            }
            else if (viewModelTypeHint != null)
            {
                request = MvxViewModelRequest.GetDefaultRequest(viewModelTypeHint);
            }
            else
            {
                return null;
            }
            return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
        }
    }

    public interface IMvxAndroidViewPresenter
    {
        void Show(MvxViewModelRequest request);

        void ChangePresentation(MvxPresentationHint hint);
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        protected Activity Activity => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public virtual void Show(MvxViewModelRequest request)
        {
            Show(CreateIntentForRequest(request));
        }

        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            return Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);
        }

        /// <summary>
        /// With no top activity this starts the intent from the application context; MvvmCross 4
        /// logs a warning that it cannot resolve the current top activity and starts nothing.
        /// </summary>
        protected virtual void Show(Intent intent)
        {
            (Activity ?? Application.Context).StartActivity(intent);
        }

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            var close = hint as MvxClosePresentationHint;
            if (close != null)
            {
                Close(close.ViewModelToClose);
            }
        }

        // Finishes the top-most activity showing the view model.
        public virtual void Close(IMvxViewModel viewModel)
        {
            // This finishes the top-most activity anywhere on the stack that shows the view model.
            // MvvmCross 4 looks only at the current top activity: it finishes that one if it shows
            // the view model, and otherwise ignores the close with a warning.
            Activities.Stack.Reverse().FirstOrDefault(a => !a.IsFinishing && (a as IMvxAndroidView)?.ViewModel == viewModel)?.Finish();
        }
    }

    // The IMvxViewDispatcher the view models navigate through; it is also the main-thread dispatcher.
    public class MvxAndroidViewDispatcher : MvxMainThreadDispatcher, IMvxViewDispatcher
    {
        readonly IMvxAndroidViewPresenter _presenter;

        public MvxAndroidViewDispatcher(IMvxAndroidViewPresenter presenter)
        {
            _presenter = presenter;
        }

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            return RequestMainThreadAction(() => _presenter.Show(request));
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            return RequestMainThreadAction(() => _presenter.ChangePresentation(hint));
        }
    }
}

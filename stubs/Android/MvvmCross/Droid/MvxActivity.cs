// Stand-in for MvvmCross 4's Android views (MvvmCross.Droid.Views): MvxActivity, which loads its view model from its intent, and the splash screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView : IMvxBindingContextOwner
    {
        object DataContext { get; set; }

        IMvxViewModel ViewModel { get; set; }
    }

    public static class MvxActivityViewExtensions
    {
        static readonly Dictionary<Type, Type> ViewModelTypes = new Dictionary<Type, Type>();

        // Ensures the setup ran, then (unless set already) loads the view model the intent asks for.
        public static void OnViewCreate(this IMvxAndroidView view)
        {
            var activity = (Activity)view;
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(activity.ApplicationContext).EnsureInitialized();
            if (view.ViewModel == null)
            {
                var viewModel = Mvx.Resolve<IMvxAndroidViewModelLoader>().Load(activity.Intent, ViewModelTypeOf(activity.GetType()));
                if (viewModel != null)
                {
                    view.ViewModel = viewModel;
                }
            }
        }

        public static void SetBoundContentView(this IMvxAndroidView view, int layoutResId)
        {
            var activity = (Activity)view;
            activity.SetContentView(view.BindingInflate(layoutResId, activity.FindViewById<ViewGroup>(global::Android.Resource.Id.Content), false));
        }

        // The type of the ViewModel property declared nearest the view, unless it is the untyped IMvxViewModel.
        internal static Type DeclaredViewModelType(Type viewType)
        {
            for (var t = viewType; t != null; t = t.BaseType)
            {
                var property = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property.PropertyType == typeof(IMvxViewModel) ? null : property.PropertyType;
                }
            }
            return null;
        }

        // The declared view-model type, else the view model named as the view plus "Model" (ImportGpxView: ImportGpxViewModel).
        static Type ViewModelTypeOf(Type viewType)
        {
            lock (ViewModelTypes)
            {
                Type found;
                if (!ViewModelTypes.TryGetValue(viewType, out found))
                {
                    found = DeclaredViewModelType(viewType) ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                        .SelectMany(a =>
                        {
                            try
                            {
                                return a.GetTypes();
                            }
                            catch (ReflectionTypeLoadException e)
                            {
                                return e.Types.Where(t => t != null).ToArray();
                            }
                        })
                        .FirstOrDefault(t => t.Name == viewType.Name + "Model" && typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract);
                    ViewModelTypes[viewType] = found;
                }
                return found;
            }
        }
    }

    // The view plumbing of every MvvmCross activity; an AppCompatActivity here, so that MvxAppCompatActivity and
    // MvxFragmentActivity share it.
    public class MvxActivity : AppCompatActivity, IMvxAndroidView
    {
        protected MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(() => this);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The saved-state Bundle goes no further than base.OnCreate in this stub, so a
            // recreated activity loads its view model from the intent alone; MvvmCross's
            // OnViewCreate also takes the bundle and passes its saved state to the view-model
            // loader.
            this.OnViewCreate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext.ClearAllBindings();
        }

        public override void SetContentView(int layoutResID)
        {
            this.SetBoundContentView(layoutResID);
        }
    }

    public class MvxSplashScreenActivity : MvxActivity
    {
        readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId = 0)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).InitializeFromSplashScreen(this);
            base.OnCreate(bundle);
            if (_resourceId != 0)
            {
                SetContentView(_resourceId);
            }
        }

        public virtual void InitializationComplete()
        {
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}

using System;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Services.Interfaces;
using MvvmCross.Platform;

namespace GarveRex.Portable.ViewModel
{
	/// <summary>
	/// This class name includes 'Singleton' because it uses a reference back to an existing TrackingViewModel instance or it 
	/// makes a new TrackingViewModel.  In other cases, the class goes back to the default way the MVVM nav (locator) is handled.
	/// </summary>
	public class SingletonViewModelLocator : MvxDefaultViewModelLocator
	{
		public const string SelectedView = "SelectedView";
		public const string BatterySaverViewValue = "BatterySaverView";
		public const string StandardRunViewValue = "StandardRunView";

		public const string NavigationMode = "NavigationMode";
		public const string ClearBackstack = "ClearBackstack";
        
		/// <summary>
		/// The shared instance of a TrackingViewModel in use on this device
		/// </summary>
		/// <value>The tracking view model.</value>
		public static TrackingViewModel TrackingViewModel
		{
			get
			{
				return _trackingViewModel;
			}
		}
		static TrackingViewModel _trackingViewModel;



		/// <summary>
		/// Only IntervalRunViewModel gets custom init. Its Init runs once per instance, guarded by
		/// Initialized, and needs an "id" entry in the bundle. All other types use the default init
		/// path.
		/// </summary>
		protected override async void CallCustomInitMethods(IMvxViewModel viewModel, IMvxBundle parameterValues)
		{
			if (viewModel is IntervalRunViewModel)
			{
				var ivvm = viewModel as IntervalRunViewModel;
				if (!ivvm.Initialized)
				{
					await ivvm.Init(parameterValues.Data["id"]);
				}
			}
			else
				base.CallCustomInitMethods(viewModel, parameterValues);

		}

		/// <summary>
		/// Instead of always returning a new TrackingVM, we reuse the reference to the copy that already exists.  The
		/// one that exists is replaced if it's not the right TrackingViewModel subclass for the View in the request.
		/// </summary>
		/// <param name="viewModelType"></param>
		/// <param name="parameterValues"></param>
		/// <param name="savedState"></param>
		/// <returns></returns>
		public override IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
		{
			// Tracking view models skip base.Load, so savedState is not applied to them, and a
			// reused instance goes through CallCustomInitMethods again on every load.
			if (LoadTrackingViewModel(viewModelType, parameterValues))
			{
				this.CallCustomInitMethods(_trackingViewModel, parameterValues);
				return _trackingViewModel;
			}
			return base.Load(viewModelType, parameterValues, savedState);
		}

		bool LoadTrackingViewModel(Type viewModelType, IMvxBundle parameterValues)
		{
			// Exact type matches follow, so a TrackingViewModel subclass other than the three
			// below reaches the final return false and is built by base.Load as a new instance.
			if (!typeof(TrackingViewModel).IsAssignableFrom(viewModelType)) { return false; }

			if (viewModelType == typeof(TrackNewRunViewModel))
			{
				//logic currently assumes if coming from TrackNewRunViewModel it came with the right view.
				if (_trackingViewModel == null)
				{
					_trackingViewModel = new TrackNewRunViewModel
					(
						Mvx.Resolve<IAzureMobileClientService>(),
						Mvx.Resolve<IBackgroundRunRecorder>(),
						Mvx.Resolve<IHRMService>(),
						Mvx.Resolve<ITextToSpeech>(),
                        Mvx.Resolve<IPopupService>(),
						Mvx.Resolve<IAnalyticsLogger>()
						);
				
				}
				else if (! (_trackingViewModel is TrackNewRunViewModel))
				{
					// The old view model is disposed before it is replaced, so only one
					// TrackingViewModel stays alive at a time.
					_trackingViewModel.Dispose();

					_trackingViewModel = new TrackNewRunViewModel
					(
						Mvx.Resolve<IAzureMobileClientService>(),
						Mvx.Resolve<IBackgroundRunRecorder>(),
						Mvx.Resolve<IHRMService>(),
						Mvx.Resolve<ITextToSpeech>(),
                        Mvx.Resolve<IPopupService>(),
						Mvx.Resolve<IAnalyticsLogger>()
						);
				}
				return true;
			}
			else if (viewModelType == typeof(PacerRunViewModel))
			{
				if (_trackingViewModel != null && _trackingViewModel is PacerRunViewModel)
				{
					// An existing PacerRunViewModel is kept as is, so any new distance, time or
					// negativeSplitsFactor in this request is ignored until
					// ResetTrackingRunViewModel is called.
					return true; //nothing to do
				}
				else
				{
					// These values are parsed only when a new PacerRunViewModel is built. A
					// missing key or unparsable text throws here, before the old instance is
					// disposed.
					double distance = Double.Parse(parameterValues.Data["distance"]);
					double time = Double.Parse(parameterValues.Data["time"]);
					double negativeSplitsFactor = Double.Parse(parameterValues.Data["negativeSplitsFactor"]);
					if (_trackingViewModel == null)
					{
						_trackingViewModel = new PacerRunViewModel
						(
							Mvx.Resolve<IAzureMobileClientService>(),
							Mvx.Resolve<IBackgroundRunRecorder>(),
							Mvx.Resolve<IHRMService>(),
							Mvx.Resolve<ITextToSpeech>(),
                            Mvx.Resolve<IPopupService>(),
							Mvx.Resolve<IAnalyticsLogger>(),
							distance,
							time,
							negativeSplitsFactor
						);
					}
					else if (! (_trackingViewModel is PacerRunViewModel)) //swap in the PacerRunViewModel for any type that is not already that type
					{
						_trackingViewModel.Dispose();
						_trackingViewModel = new PacerRunViewModel
						(
							Mvx.Resolve<IAzureMobileClientService>(),
							Mvx.Resolve<IBackgroundRunRecorder>(),
							Mvx.Resolve<IHRMService>(),
							Mvx.Resolve<ITextToSpeech>(),
                            Mvx.Resolve<IPopupService>(),
							Mvx.Resolve<IAnalyticsLogger>(),
							distance,
							time,
							negativeSplitsFactor
						);
					}
					return true;

				}
			}
			else if (viewModelType == typeof(IntervalRunViewModel))
			{

				if (_trackingViewModel != null && _trackingViewModel is IntervalRunViewModel)
				{
					return true; //nothing to do
				}
				if (_trackingViewModel == null)
				{
					_trackingViewModel = new IntervalRunViewModel
					(
						Mvx.Resolve<IAzureMobileClientService>(),
						Mvx.Resolve<IBackgroundRunRecorder>(),
						Mvx.Resolve<IHRMService>(),
						Mvx.Resolve<ITextToSpeech>(),
                        Mvx.Resolve<IPopupService>(),
						Mvx.Resolve<IAnalyticsLogger>()
					);
				}
				else if (! (_trackingViewModel is IntervalRunViewModel)) //swap in the IntervalRunViewModel for any type that is not already that type
				{
					_trackingViewModel.Dispose();
					_trackingViewModel = new IntervalRunViewModel
					(
						Mvx.Resolve<IAzureMobileClientService>(),
						Mvx.Resolve<IBackgroundRunRecorder>(),
						Mvx.Resolve<IHRMService>(),
						Mvx.Resolve<ITextToSpeech>(),
                        Mvx.Resolve<IPopupService>(),
						Mvx.Resolve<IAnalyticsLogger>()
						);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// After a reset, the next Load of a tracking type builds a fresh instance from the request
		/// parameters.
		/// </summary>
		public static void ResetTrackingRunViewModel()
		{
			if (_trackingViewModel != null)
			{
				_trackingViewModel.Dispose();
				_trackingViewModel = null;
			}
		}
	}
}

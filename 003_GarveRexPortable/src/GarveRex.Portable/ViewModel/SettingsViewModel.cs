using System;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using Connectivity.Plugin.Abstractions;
using GarveRex.Portable.Services.Interfaces;
using MvvmCross.Platform;
namespace GarveRex.Portable.ViewModel
{
	/// <summary>
	/// A backing ViewModel for the Settings screen. The user can set his Weight, Height, reset his settings or learn more about GarveRex.
	/// </summary>
	public class SettingsViewModel : QuickSettingsViewModel
	{
		/// <summary>
		/// default constructor
		/// </summary>
		public SettingsViewModel() : base()
		{
			
		}


		/// <summary>
		/// Weight in kg or lbs for the Weight popup on Settings
		/// </summary>
		/// <remarks>
		/// The property is read-only because it is already computed in iOS.
		/// </remarks>
		public string WeightForPopupButton
		{
			get
			{
				// WeightSetting is held in kilograms. Imperial divides by 0.4540 and drops
				// decimals, so 70 kg shows "154 lbs" while metric shows "70.0 kg".
				if (Settings.UnitSetting == (int)UnitSetting.Metric)
				{
					return Settings.WeightSetting.ToString("F1") + " kg";
				}
				else
					return (Settings.WeightSetting / 0.4540).ToString("0") + " lbs";
			}
		}

		/// <summary>
		/// Text to appear on Max HR popup button on settings page
		/// </summary>
		public string MaxHeartRateForPopup
		{
			get
			{
				return String.Format("{0} bpm", Settings.MaxHeartRateSetting);
			}
		}
		/// <summary>
		/// Text to appear on Resting HR popup button on settings page
		/// </summary>
		public string RestingHeartRateForPopup
		{
			get
			{
				// A resting rate of 0 means it has not been set yet.
				if (Settings.RestingHeartRateSetting == 0)
				{
					return "tap to set";
				}
				else
					return String.Format("{0} bpm", Settings.RestingHeartRateSetting);
			}
		}

		/// <summary>
		/// Read-only string to appear in the popup describing what the Recovery Zone range is
		/// </summary>
		public string RecoveryZoneDescription
		{
			get
			{
				return ZoneLimitDescription(HeartRateZone.RECOVERY);
			}
		}
		/// <summary>
		/// Read-only string to appear in the popup describing what the Light Zone range is
		/// </summary>
		public string LightZoneDescription
		{
			get
			{
				return ZoneLimitDescription(HeartRateZone.LIGHT);
			}
		}
		/// <summary>
		/// Read-only string to appear in the popup describing what the Moderate Zone range is
		/// </summary>
		public string ModerateZoneDescription
		{
			get
			{
				return ZoneLimitDescription(HeartRateZone.MODERATE);
			}
		}
		/// <summary>
		/// Read-only string to appear in the popup describing what the Hard Zone range is
		/// </summary>
		public string HardZoneDescription
		{
			get
			{
				return ZoneLimitDescription(HeartRateZone.HARD);
			}
		}
		/// <summary>
		/// Read-only string to appear in the popup describing what the Speed Zone range is
		/// </summary>
		public string SpeedZoneDescription
		{
			get
			{
				return ZoneLimitDescription(HeartRateZone.SPEED);
			}
		}

		/// <summary>
		/// Height in m or feet and inches for the Height popup on Settings
		/// </summary>
		/// <remarks>
		/// The property is read-only because it is already computed in iOS.
		/// </remarks>
		public string HeightForPopupButton
		{
			get
			{
				int feet, inches;
				if (Settings.UnitSetting == (int)UnitSetting.Metric)
				{
					// HeightSetting is in centimetres, so 175 is shown as "1.75m".
					double heightInMeters = this.Settings.HeightSetting / 100d;
					return  heightInMeters.ToString("F2") + "m";
				}
				else
				{
					HeightToFeetInches(Settings.HeightSetting, out feet, out inches);
					return String.Format("{0:d}' {1:d}\"", feet, inches);
				}
			}
		}

	
		/// <summary>
		/// Update to set to the button's text
		/// </summary>
		/// <remarks>
		/// The property is read-only because the IOS Settings class already does this
		/// </remarks>
		public string EmailForPopup
		{
			get
			{
				// A null address and an empty address both count as unset.
				if (String.IsNullOrEmpty(Settings.EmailGPXSetting))
				{
					return "tap to set";
				}
				else
					return Settings.EmailGPXSetting;
			}
			
		}
		/// <summary>
		/// Feet component of the height, in imperial
		/// </summary>
		public int Feet { get; set;}
		/// <summary>
		/// Inches component of the height, in imperial
		/// </summary>
		public int Inches {get; set;}

		/// <summary>
		/// Convert a height to imperial measurements of feet and inches
		/// </summary>
		/// <param name="heightInCm">height to convert, in cm</param>
		/// <param name="feet">number of feet</param>
		/// <param name="inches">number of inches</param>
		public static void HeightToFeetInches(int heightInCm, out int feet, out int inches)
		{
			// Feet are rounded up when the remainder is within half an inch (1.27 cm) of the next
			// foot, so the inches part never rounds to 12. For 182 cm, 182 % 30.48 = 29.6, which
			// is above 29.21, so feet = 6 and inches = round(-0.35) = 0. The result is 6' 0"
			// rather than 5' 12".
			if (heightInCm % 30.48 > 29.21)
			{
				feet = (int)(heightInCm / 30.48) + 1;
			}
			else
				feet = (int)(heightInCm / 30.48);
			
			// Inches are measured from the feet chosen above, so after rounding up the remainder
			// is slightly negative and rounds to 0.
			inches = (int)Math.Round((heightInCm - 30.48 * feet) / 2.54);
		}
		private async void CheckSensorCoreSupport()
		{
		}
		/// <summary>
		/// generate a string describing the limits of the zone on hr tolerances 
		/// </summary>
		/// <returns>A phrase like 100 - 120 bpm where the two values 
		/// are the values of two for the zone</returns>
		/// <param name="zone">Zone type, a HeartRate zone enum value</param>

		public string ZoneLimitDescription(HeartRateZone zone)
		{
			// Limits are recomputed from the current max and resting rates on every call, giving
			// text such as "100-120 bpm".
			var hr = new HeartRate (this.Settings.MaxHeartRateSetting, this.Settings.RestingHeartRateSetting);
			var limits = hr.ZoneLimits(zone);
			return String.Format("{0}-{1} bpm", limits.Item1, limits.Item2);
		}
		/// <summary>
		/// Update the height when imperial is in use and the feet and inches are known
		/// </summary>
		/// <param name="feet">number of feet in user height</param>
		/// <param name="inches">number of inches in user height (not cumulative and should be 0-11 or so)</param>
		public void updateHeightInImperial(int feet, int inches)
		{
			// This is the inverse of HeightToFeetInches, stored as whole centimetres: 5 ft 10 in =
			// 152.4 + 25.4 = 177.8, stored as 178.
			this.Settings.HeightSetting = (int)Math.Round(30.48 * feet + 2.54 * inches);
		}

		/// <summary>
		/// The popup properties are computed getters with no setters, so bindings refresh only when
		/// this is called after a settings change. The zone descriptions depend on both heart rate
		/// settings, so they must be raised along with them.
		/// </summary>
		public void SendNotifyChangedToUIElements()
		{
			RaisePropertyChanged(() => WeightForPopupButton);
			RaisePropertyChanged(() => HeightForPopupButton);
			RaisePropertyChanged(() => EmailForPopup);
			RaisePropertyChanged(() => RestingHeartRateForPopup);
			RaisePropertyChanged(() => MaxHeartRateForPopup);

			RaisePropertyChanged(() => RecoveryZoneDescription);
			RaisePropertyChanged(() => LightZoneDescription);
			RaisePropertyChanged(() => ModerateZoneDescription);
			RaisePropertyChanged(() => HardZoneDescription);
			RaisePropertyChanged(() => SpeedZoneDescription);

		}
		/// <summary>
		/// When the user leaves the page, go back to the Runs page and close this page in the backstack
		/// </summary>
		public override void GoBack()
		{
			// Closing before showing MainViewModel keeps this page out of the back stack.
			this.Close(this);
			ShowViewModel<MainViewModel>();
		}

	}

}

/*
 * Loads weight, height, age, sex and the metric or imperial choice from Globals.Settings in the
 * constructor. It exposes them as bindable properties and writes them back only when
 * SaveUserDetails is called. If no unit has been saved yet, the constructor first picks one from
 * the device's country through IUtilityService. Height is held both in centimetres and as feet
 * plus inches. The two forms are synced only in the constructor, and saving uses whichever one
 * matches the selected unit.
 */
using System;
using System.Linq.Expressions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.Model;
using Microsoft.WindowsAzure.MobileServices;

namespace GarveRex.Portable.ViewModel
{
    [Preserve(AllMembers = true)]
    public class UserDetailsViewModel : MvxViewModel
    {
        #region properties

        private double _weight;
        private int _heightCm;
        private int _heightFt;
        private int _heightIn;

        private int _age;
        private int _sex;

        private bool _isMetric;
        private bool _isImperial;

        #endregion

        /// <summary>
        /// A default of -1 marks a unit that was never saved, since the stored values are 0
        /// (metric) or 1 (imperial). The unit found from the country is written to settings at
        /// once, before any save.
        /// </summary>
        public UserDetailsViewModel()
        {
            // set unit setting from the country unless one has been saved
			if (Globals.Settings.GetValueOrDefault(AppSettings.UnitSettingKeyName, -1) < 0)
				Globals.Settings.UnitSetting = Mvx.Resolve<IUtilityService>().IsImperialCountryCode() ? 1 : 0;

			_isMetric = Globals.Settings.UnitSetting == 0;
            _isImperial = !_isMetric;

			_weight = Globals.Settings.WeightSetting;
            _heightCm = Globals.Settings.HeightSetting;

            int feet, inches;
            // Feet and inches are derived once here from the stored centimetres. Later edits to
            // HeightCm do not update HeightFt or HeightIn, and the reverse is also true.
            MathStatic.HeightToFeetInches(HeightCm, out feet, out inches);
            _heightFt = feet;
            _heightIn = inches;

			_age = Globals.Settings.AgeSetting;
			_sex = Globals.Settings.SexSetting;
        }

        /// <summary>
        /// A new two-element array is returned on every read.
        /// </summary>
        public string[] SexSettingValues
        {
            get { return new string[] { "male", "female" }; }
        }

        #region public properties

        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                if (_weight == value)
                    return;

                _weight = value;
                RaisePropertyChanged(() => Weight);
            }
        }

        public int HeightCm
        {
            get
            {
                return _heightCm;
            }
            set
            {
                if (_heightCm == value)
                    return;

                _heightCm = value;
                RaisePropertyChanged(() => HeightCm);
            }
        }

        public int HeightFt
        {
            get
            {
                return _heightFt;
            }
            set
            {
                if (_heightFt == value)
                    return;

                _heightFt = value;
                RaisePropertyChanged(() => HeightFt);
            }
        }

        public int HeightIn
        {
            get
            {
                return _heightIn;
            }
            set
            {
                if (_heightIn == value)
                    return;

                _heightIn = value;
                RaisePropertyChanged(() => HeightIn);
            }
        }

        public int Age
        {
            get
            {
                return _age;
            }
            set
            {
                if (_age == value)
                    return;

                _age = value;
                RaisePropertyChanged(() => Age);
            }
        }

        public int Sex
        {
            get
            {
                return _sex;
            }
            set
            {
                if (_sex == value)
                    return;

                _sex = value;
                RaisePropertyChanged(() => Sex);
            }
        }

        /// <summary>
        /// IsMetric and IsImperial are always opposites. Each setter flips both fields and notifies
        /// both, so setting either option to true clears the other. Assigning the current value
        /// does nothing.
        /// </summary>
        public bool IsMetric
        {
            get { return _isMetric; }
            set
            {
                if (_isMetric == value)
                    return;

                _isMetric = !_isMetric;
                _isImperial = !_isImperial;

                RaisePropertyChanged(() => IsImperial);
                RaisePropertyChanged(() => IsMetric);
            }
        }

        public bool IsImperial
        {
            get { return _isImperial; }
            set
            {
                if (_isImperial == value)
                    return;

                _isImperial = !_isImperial;
                _isMetric = !_isMetric;

                RaisePropertyChanged(() => IsMetric);
                RaisePropertyChanged(() => IsImperial);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Writes every value to settings immediately. Weight is stored as entered, with no unit
        /// conversion. Imperial height example: 5 ft 10 in gives 30.48×5 + 2.54×10 = 152.4 + 25.4 =
        /// 177.8, stored as 178 cm.
        /// </summary>
        public void SaveUserDetails()
        {
			Globals.Settings.UnitSetting = IsMetric ? 0 : 1;
			Globals.Settings.WeightSetting = Weight;

            // Use height in cm when using Metric unit system
            // Round fthninches to nearest inch and calculate total number of inches, then convert total_imperial_inches to cm:
            // 2.54x(Imp) = in(cm) , 30.48x(Imp) = ft(cm)
			Globals.Settings.HeightSetting = IsMetric ? HeightCm : (int)Math.Round((30.48 * HeightFt + 2.54 * (HeightIn)));

			Globals.Settings.SexSetting = Sex;
			Globals.Settings.AgeSetting = Age;
        }

        #endregion
    }
}

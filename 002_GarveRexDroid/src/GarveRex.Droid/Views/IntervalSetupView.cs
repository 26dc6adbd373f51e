/*
 * Edits one interval session: a coloured bar of interval segments, an arrow under the selected
 * segment, time and distance buttons, and a pace slider, all bound to the view model's
 * CurrentInterval. OnViewModelSet inflates the layout and subscribes RefreshIntervalBar to the
 * bar-update event. OnCreate then looks up the views, applies the bindings, draws the bar once and
 * binds the slider, so it depends on the layout already being set. Tapping a segment selects that
 * interval by index, and the distance button opens a dialog whose text box is bound two ways to
 * the distance. Save runs SaveCommand, while the close icon and the back key both call GoBack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Binding.BindingContext;
using GarveRex.Portable.ViewModel;
using Android.Support.V7.Widget;
using Android.Graphics;
using GarveRex.Droid.Converters;
using GarveRex.Portable.Converter;
using System;
using GarveRex.Portable.Utilities;
using Android.Content;
using Android.Text;
using Android.Views;

namespace GarveRex.Droid.Views
{
    [Activity(Label = "intervals setup", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class IntervalSetupView : MvxAppCompatActivity
    {
        /// <summary>
        /// Subtracted from the bound centre so the arrow's middle lands on the interval; for
        /// example, a 40 px arrow with a centre of 200 gives a left padding of 180.
        /// </summary>
        private int _selectedIntervalIndicatorHalfWidth;

        private ImageView _selectedIntervalIndicator;
        private LinearLayout _intervalsLayout;
        private Button _distancebutton;
        private Button _timeButton;
        private SeekBar _slider;

        public new IntervalSessionViewModel ViewModel
        {
            get
            {
                return (IntervalSessionViewModel) base.ViewModel;
            }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// A write-only binding target whose getter returns an empty string. Text that is exactly
        /// "time" gets a down arrow, and any other text gets an up arrow.
        /// </summary>
        public string TimeIntervalButton
        {
            get { return ""; }
            set
            {
                if (_timeButton != null)
                {
                    _timeButton.Text = value;
                    if (value == "time")
                    {
                        _timeButton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.icon_down_arrow), null, null, null);
                    }
                    else
                    {
                        _timeButton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.icon_up_arrow), null, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// "distance" is the Fallback set on the LengthConverter in OnCreate, so the down arrow
        /// shows whenever the converter falls back.
        /// </summary>
        public string DistanceIntervalButton
        {
            get { return ""; }
            set
            {
                if (_distancebutton != null)
                {
                    _distancebutton.Text = value;
                    if (value == "distance")
                    {
                        _distancebutton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.icon_down_arrow), null, null, null);
                    }
                    else
                    {
                        _distancebutton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.icon_up_arrow), null, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the arrow by changing its left padding. It has no null check, so it works only
        /// after OnCreate has found the indicator, which happens before the bindings are applied.
        /// </summary>
        public int SelectedIntervalIndicatorPosition
        {
            get { return 0; }
            set
            {
                _selectedIntervalIndicator.SetPadding(value - _selectedIntervalIndicatorHalfWidth, 0, 0, 0);
            }
        }

        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        protected override void OnViewModelSet()
        {
            // The layout is set here rather than in OnCreate, before any FindViewById call.
            SetContentView(Resource.Layout.interval_training_setup_view);

            // The bar is rebuilt from scratch every time the view model reports a change.
            ViewModel.IntervalBarHasBeenUpdatedEvent += RefreshIntervalBar;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var titleBarTextView = FindViewById<TextView>(Resource.Id.titleBarTextView);
            var type = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            titleBarTextView.SetTypeface(type, TypefaceStyle.Normal);

            Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                Toolbar.FindViewById<TextView>(Resource.Id.titleBarTextView).Text = Title;
                SetSupportActionBar(Toolbar);       
            }

            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_close);
            SupportActionBar.SetHomeButtonEnabled(false);

            _selectedIntervalIndicator = FindViewById<ImageView>(Resource.Id.selectedIntervalIndicator);
            _selectedIntervalIndicatorHalfWidth = Resources.GetDrawable(Resource.Drawable.down_arrow).IntrinsicWidth / 2; //We need to do this to center it;
            _intervalsLayout = FindViewById<LinearLayout>(Resource.Id.intervalsLayout);
            _distancebutton = FindViewById<Button>(Resource.Id.intervalDistanceButton);
            _timeButton = FindViewById<Button>(Resource.Id.intervalTimeButton);
            // Only the distance button gets a click handler here; the time button is only a
            // binding target.
            _distancebutton.Click += ShowDistancePopup;

            var bindingSet = this.CreateBindingSet<IntervalSetupView, IntervalSessionViewModel>();
            bindingSet.Bind(this).For(p => p.TimeIntervalButton).To(vm => vm.CurrentInterval.Time).WithConversion(new TimeSpanToHrMinSecStringConverter(), "intervals");
            bindingSet.Bind(this).For(p => p.DistanceIntervalButton).To(vm => vm.CurrentInterval.Distance).WithConversion(new LengthConverter { Fallback = "distance" }, "rounddown2unit");
            // The indicator follows the centre of the current interval through the setter's
            // padding.
            bindingSet.Bind(this).For(p => p.SelectedIntervalIndicatorPosition).To(vm => vm.CurrentIntervalCenter);
            bindingSet.Apply();

            // Draws the bar once at start-up with null sender and arguments, which the handler
            // ignores.
            RefreshIntervalBar(null, null);
            SetupPaceSlider();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.saveCloseActions, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            if (id == Android.Resource.Id.Home)
            {
                ViewModel.GoBack();
                return true;
            }
            if (id == Resource.Id.action_save)
            {
                if (ViewModel.SaveCommand.CanExecute())
                {
                    ViewModel.SaveCommand.Execute();
                }
                return true;
            }

            return false;
        }

        void RefreshIntervalBar(object sender, EventArgs eventArgs)
        {
            // All segments are removed and re-added, so each view's Tag always matches its current
            // index in IntervalBar.
            _intervalsLayout.RemoveAllViews();
            var intensityConverter = new IntensityToColorConverter();
            for (int i = 0; i < ViewModel.IntervalBar.Count; i++)
            {
                var intervalViewModel = ViewModel.IntervalBar[i];
                var view = new View(this);
                view.Tag = i;
                // Widths are rounded up, so 12.3 becomes 13 px and any positive width is at least
                // one pixel; the total can slightly exceed the sum of the widths.
                view.LayoutParameters = new LinearLayout.LayoutParams((int)Math.Ceiling(intervalViewModel.Width), LinearLayout.LayoutParams.MatchParent);
                // The converter turns the interval's intensity into the segment's background
                // colour; the cast expects an Android Color back.
                view.SetBackgroundColor((Android.Graphics.Color)intensityConverter.Convert(intervalViewModel.Intensity, null, null, null));
                view.Click += (o, args) =>
                {
                    // The index is read back from Tag when a segment is tapped.
                    ViewModel.SelectIntervalByIndex((int)view.Tag);
                };

                _intervalsLayout.AddView(view);
            }
        }

        void ShowDistancePopup(object sender, EventArgs e)
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(this);
            var distanceEditText = new EditText(this);
            distanceEditText.Hint = Globals.Settings.UnitSetting == (int)GarveRex.Portable.Model.UnitSetting.Metric ? "Enter distance in meters" : "Enter distance in miles";
            if (Globals.Settings.UnitSetting == (int)GarveRex.Portable.Model.UnitSetting.Metric)
            {
                // Metric distances accept whole numbers only, while the other unit setting also
                // accepts a decimal point.
                distanceEditText.SetRawInputType(InputTypes.ClassNumber);
            }
            else
            {
                distanceEditText.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
            }

            // A new binding set is created for each popup; it binds the box to
            // CurrentInterval.Distance in both directions.
            var bindingset = this.CreateBindingSet<IntervalSetupView, IntervalSessionViewModel>();
            // Text edits flow back to the distance through the converter with the "intervallength"
            // parameter, so the OK button has nothing left to store.
            bindingset.Bind(distanceEditText).To(vm => vm.CurrentInterval.Distance).WithConversion(new LengthConverter(), "intervallength").Mode(MvvmCross.Binding.MvxBindingMode.TwoWay);
            bindingset.Apply();

            alert.SetView(distanceEditText);
            alert.SetTitle("distance interval");

            // The empty handler only lets the dialog close.
            alert.SetPositiveButton("ok", delegate
            {
            });

            alert.Show();

        }

        void SetupPaceSlider()
        {
            _slider = FindViewById<SeekBar>(Resource.Id.slider);
            var bindingSet = this.CreateBindingSet<IntervalSetupView, IntervalSessionViewModel>();
            // Moving the slider writes a pace back through PaceToIntensityToLevelConverter, and
            // pace changes move the slider.
            bindingSet.Bind(_slider).For(p => p.Progress).To(vm => vm.CurrentInterval.Pace)
                                                         .WithConversion(new PaceToIntensityToLevelConverter(), null)
                                                         .Mode(MvvmCross.Binding.MvxBindingMode.TwoWay);
            // The slider's range follows the current interval's MaxSliderLevel.
            bindingSet.Bind(_slider).For(p => p.Max).To(vm => vm.CurrentInterval.MaxSliderLevel);
            bindingSet.Apply();
        }

        public override void OnBackPressed()
		{
			// Back goes through the view model's GoBack instead of the default finish.
			ViewModel.GoBack();
		}

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Hands permission results to the Plugin.Permissions implementation, so requests made
            // through that plugin complete.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}

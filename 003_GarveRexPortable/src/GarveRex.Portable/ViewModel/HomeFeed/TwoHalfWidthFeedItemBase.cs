/*
 * Base for feed items that show two half-width cards side by side. Each card has its own
 * background color, title, title color and icon, plus an abstract tap command. Every setter skips
 * equal values and raises a change notification otherwise. Subclasses fill these properties and
 * supply the two commands.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.UI;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
	public abstract class TwoHalfWidthFeedItemBase : HomeFeedItemBase
    {
        /// <summary>
        /// The background colors have no fallback, so they stay null until a subclass assigns them.
        /// </summary>
        private MvxColor _leftBackgroundColor;
        private MvxColor _leftTitleColor;
        private MvxColor _rightBackgroundColor;
        private MvxColor _rightTitleColor;
        private string _leftTitle;
        private string _rightTitle;
        private string _leftIcon;
        private string _rightIcon;

        public MvxColor LeftBackgroundColor
        {
            get { return _leftBackgroundColor; }
            set
            {
                if (_leftBackgroundColor == value)
                {
                    return;
                }
                _leftBackgroundColor = value;
                RaisePropertyChanged(() => LeftBackgroundColor);
            }
        }

        public MvxColor LeftTitleColor
        {
            // When no title color has been set, or null was assigned, the getter stores and
            // returns an MvxColor built from uint.MaxValue. It does this without raising a change
            // notification.
            get
            {
                return _leftTitleColor
                       ?? (_leftTitleColor = new MvxColor(uint.MaxValue));
            }
            set
            {
                if (_leftTitleColor == value)
                {
                    return;
                }
                _leftTitleColor = value;
                RaisePropertyChanged(() => LeftTitleColor);
            }
        }

        public MvxColor RightBackgroundColor
        {
            get { return _rightBackgroundColor; }
            set
            {
                if (_rightBackgroundColor == value)
                {
                    return;
                }
                _rightBackgroundColor = value;
                RaisePropertyChanged(() => RightBackgroundColor);
            }
        }

        public MvxColor RightTitleColor
        {
            get
            {
                // Same null fallback as LeftTitleColor.
                return _rightTitleColor
                       ?? (_rightTitleColor = new MvxColor(uint.MaxValue));
            }
            set
            {
                if (_rightTitleColor == value)
                {
                    return;
                }
                _rightTitleColor = value;
                RaisePropertyChanged(() => RightTitleColor);
            }
        }

        /// <summary>
        /// The title and icon setters use the same equal-value check as the color setters.
        /// </summary>
        public string LeftTitle
        {
            get { return _leftTitle; }
            set
            {
                if (_leftTitle == value)
                {
                    return;
                }
                _leftTitle = value;
                RaisePropertyChanged(() => LeftTitle);
            }
        }

        public string RightTitle
        {
            get { return _rightTitle; }
            set
            {
                if (_rightTitle == value)
                {
                    return;
                }
                _rightTitle = value;
                RaisePropertyChanged(() => RightTitle);
            }
        }

        public string LeftIcon
        {
            get { return _leftIcon; }
            set
            {
                if (_leftIcon == value)
                {
                    return;
                }
                _leftIcon = value;
                RaisePropertyChanged(() => LeftIcon);
            }
        }

        public string RightIcon
        {
            get { return _rightIcon; }
            set
            {
                if (_rightIcon == value)
                {
                    return;
                }
                _rightIcon = value;
                RaisePropertyChanged(() => RightIcon);
            }
        }

        /// <summary>
        /// Get-only, so a subclass that swaps a command must raise the property change itself for
        /// bound views to see the new one.
        /// </summary>
        public abstract MvxCommand LeftCardTapCommand { get; }
        public abstract MvxCommand RightCardTapCommand { get; }
    }
}

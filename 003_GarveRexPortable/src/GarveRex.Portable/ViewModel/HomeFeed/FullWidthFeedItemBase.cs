/*
 * Backs a full-width home-feed card in the MVVM layer: bindable message text, up to two buttons
 * whose visibility and labels can be bound, and an expandable full-text section. Subclasses must
 * supply the commands for the two buttons. Each setter stores the value and raises a change
 * notification only when the value differs, so bound views are not refreshed when the same value
 * is assigned again. ExpanderCommand flips ShowFullText through its setter. That setter raises
 * notifications for both ShowFullText and the derived ExpanderIcon, so the text panel and its icon
 * change together.
 */
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using MvvmCross.Platform.UI;

namespace GarveRex.Portable.ViewModel.HomeFeed
{
    public abstract class FullWidthFeedItemBase : HomeFeedItemBase
    {
        private string _message;
        private bool _showLeftButton;
        private bool _showRightButton;
        private bool _showExpander;
        private string _leftButtonText;
        private string _rightButtonText;
        private string _fullText;
        private bool _showFullText;
        private MvxColor _titleColor;
        private MvxCommand _expanderCommand;

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value)
                    return;

                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public bool ShowLeftButton
        {
            get { return _showLeftButton; }
            set
            {
                if (_showLeftButton == value)
                    return;

                _showLeftButton = value;
                RaisePropertyChanged(() => ShowLeftButton);
            }
        }

        public bool ShowRightButton
        {
            get { return _showRightButton; }
            set
            {
                if (_showRightButton == value)
                    return;

                _showRightButton = value;
                RaisePropertyChanged(() => ShowRightButton);
            }
        }

        public bool ShowExpander
        {
            get { return _showExpander; }
            set
            {
                if (_showExpander == value)
                    return;

                _showExpander = value;
                RaisePropertyChanged(() => ShowExpander);
            }
        }

        public string LeftButtonText
        {
            get { return _leftButtonText; }
            set
            {
                if (_leftButtonText == value)
                    return;

                _leftButtonText = value;
                RaisePropertyChanged(() => LeftButtonText);
            }
        }

        public string RightButtonText
        {
            get { return _rightButtonText; }
            set
            {
                if (_rightButtonText == value)
                    return;

                _rightButtonText = value;
                RaisePropertyChanged(() => RightButtonText);
            }
        }

        public string FullText
        {
            get { return _fullText; }
            set
            {
                if (_fullText == value)
                    return;

                _fullText = value;
                RaisePropertyChanged(() => FullText);
            }
        }

        /// <summary>
        /// Also raises ExpanderIcon, because that getter reads _showFullText. Without the second
        /// notification a bound icon would keep showing the old expand or collapse image.
        /// </summary>
        public bool ShowFullText
        {
            get { return _showFullText; }
            set
            {
                if (_showFullText == value)
                    return;

                _showFullText = value;
                RaisePropertyChanged(() => ShowFullText);
                RaisePropertyChanged(() => ExpanderIcon);
            }
        }

        public MvxColor TitleColor
        {
            // Creates a fixed default colour on first read. Assigning null makes the next read
            // build that default again.
            get { return _titleColor ?? (_titleColor = new MvxColor(3724541952)); }
            set
            {
                if (_titleColor == value)
                    return;

                _titleColor = value;

                RaisePropertyChanged(() => TitleColor);
            }
        }

        #region Derived propeties

        /// <summary>
        /// Read-only and computed from _showFullText: the expand icon while the full text is
        /// hidden, the collapse icon while it is shown.
        /// </summary>
        public string ExpanderIcon
        {
            get
            {
                if (!_showFullText)
                    return "res:ic_home_feedback_expand";
                
                return "res:ic_home_feedback_collapse";
            }
        }

        #endregion

        #region commands
        /// <summary>
        /// Subclasses provide the actions. This base class only exposes the visibility and label of
        /// the two buttons.
        /// </summary>
        public abstract MvxCommand LeftButtonCommand { get; }

        public abstract MvxCommand RightButtonCommand { get; }

        public MvxCommand ExpanderCommand
        {
            get
            {
                // Created once and cached. The toggle goes through the ShowFullText property
                // rather than the field, so both change notifications fire.
                return _expanderCommand ?? 
                    (_expanderCommand = new MvxCommand(() => ShowFullText = !ShowFullText));
            }
        }
        #endregion
    }
}

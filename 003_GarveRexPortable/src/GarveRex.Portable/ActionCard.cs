/*
 * Holds the display data for one card, namely its title, icon path, background and title colours,
 * and the MvvmCross command it carries.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.UI;

namespace GarveRex.Portable.Model
{
    public class ActionCard
    {
        public string Title { get; set; }

        public string IconPath { get; set; }

        public MvxColor BackgroundColor { get; set; }

        public MvxColor TitleColor { get; set; }

        public MvxCommand Action { get; set; }
    }
}

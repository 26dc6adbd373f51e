// Stand-in for MvvmCross 4 (MvvmCross.Platform.UI): a colour kept as ARGB, and the platform-neutral visibility.
namespace MvvmCross.Platform.UI
{
    public class MvxColor
    {
        public MvxColor(uint argb)
        {
            ARGB = (int)argb;
        }

        public MvxColor(int rgb, int alpha)
        {
            ARGB = (alpha << 24) | (rgb & 0xffffff);
        }

        public int ARGB { get; }
    }

    public enum MvxVisibility
    {
        Visible,
        Collapsed
    }
}

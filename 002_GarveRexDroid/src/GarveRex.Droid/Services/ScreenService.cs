using Android.App;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Droid.Services
{
    public class ScreenService : IScreenService
    {
        // The margin the screens keep on the left and on the right, in dp.
        private const double StandardMargin = 16;

        // The screen width in dp.
        public double GetScreenWidth()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            return metrics.WidthPixels / metrics.Density;
        }

        public double GetScreenWidthWithStandardMargins()
        {
            return GetScreenWidth() - 2 * StandardMargin;
        }
    }
}

using System;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// LiveTrackingEnabledChangedEventArgs
    /// </summary>
    public class LiveTrackingEnabledChangedEventArgs:EventArgs
    {
        /// <summary>
        /// Carries the new live tracking state; IsEnabled stays writable after construction by any
        /// holder.
        /// </summary>
        public LiveTrackingEnabledChangedEventArgs(bool vIsEnabled)
        {
            this.IsEnabled = vIsEnabled;
        }

        /// <summary>
        /// Gets or sets whether IsEnabled 
        /// </summary>
        public Boolean IsEnabled { get; set; }
    }
}

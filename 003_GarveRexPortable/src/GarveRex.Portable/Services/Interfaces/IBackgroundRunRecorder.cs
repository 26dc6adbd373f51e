/*
 * Contract for a background service that holds a settable RunRecorder, starts and stops, and
 * raises a connected event.
 */
using System;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Services.Interfaces
{
    public interface IBackgroundRunRecorder
    {
        event EventHandler BackgroundRunRecorderConnected;
        RunRecorder RunRecorder { get; set; }

        void StartBackgroundService();
        void StopBackgroundService();
    }
}

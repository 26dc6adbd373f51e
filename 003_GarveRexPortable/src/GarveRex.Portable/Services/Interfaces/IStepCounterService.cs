/*
 * Exposes a step counter that reports step readings and activity changes through events, with an
 * IsSupported flag, a SetupService call and a matching DisposeStepCounter.
 */
using System;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Services.Interfaces
{
    public interface IStepCounterService
    {
        bool IsSupported { get; }
        event EventHandler<StepCounterEventArgs> StepReadingChanged;
        event EventHandler<ActivityEventArgs> ActivityChanged;

        void SetupService();

        void DisposeStepCounter();
    }
}

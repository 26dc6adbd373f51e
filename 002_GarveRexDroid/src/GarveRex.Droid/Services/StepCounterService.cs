/*
 * Wraps Android's hardware step counter sensor. SetupService registers this object as the sensor
 * listener, each reading is raised as StepReadingChanged, and DisposeStepCounter unregisters it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Hardware;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Droid.Services
{
    public class StepCounterService : Java.Lang.Object, IStepCounterService, ISensorEventListener
    {
        private SensorManager Manager
        {
            get { return (SensorManager)Application.Context.GetSystemService(Context.SensorService); }
        }

        public bool IsSupported
        {
            // True only on devices that have a hardware step counter sensor.
            get { return Manager.GetDefaultSensor(SensorType.StepCounter) != null; }
        }

        public event EventHandler<StepCounterEventArgs> StepReadingChanged;

        public event EventHandler<ActivityEventArgs> ActivityChanged;

        public void SetupService()
        {
            // Normal delay asks for readings at the sensor's standard, unhurried rate.
            Manager.RegisterListener(this, Manager.GetDefaultSensor(SensorType.StepCounter), SensorDelay.Normal);
        }

        public void DisposeStepCounter()
        {
            // Unregisters this listener from every sensor it was registered on.
            Manager.UnregisterListener(this);
        }

        // The step counter reports the steps since the phone started.
        public void OnSensorChanged(SensorEvent e)
        {
            // The reading is a cumulative float total, cast here to int. To count steps over a
            // span, take the difference between two readings.
            StepReadingChanged?.Invoke(this, new StepCounterEventArgs { StepCount = (int)e.Values[0] });
        }

        public void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy)
        {
        }
    }
}

// Stand-in for android.hardware's sensors: a step counter fed by the device (StandIn.Droid.Sensors.Steps).
using System.Collections.Generic;
using Android.Runtime;
using StandIn.Droid;

namespace Android.Hardware
{
    public enum SensorType
    {
        StepCounter = 19
    }

    public enum SensorDelay
    {
        Normal = 3
    }

    public enum SensorStatus
    {
    }

    public class Sensor : Java.Lang.Object
    {
        internal static readonly Sensor StepCounter = new Sensor();

        public SensorType Type => SensorType.StepCounter;

        public string Name => "Step Counter";
    }

    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(Sensor sensor, float value, long timestamp)
        {
            Sensor = sensor;
            Values = new[] { value };
            Timestamp = timestamp;
        }

        public Sensor Sensor { get; }

        public IList<float> Values { get; }

        // Nanoseconds.
        public long Timestamp { get; }
    }

    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);

        void OnSensorChanged(SensorEvent e);
    }

    public class SensorManager : Java.Lang.Object
    {
        public Sensor GetDefaultSensor(SensorType type) => type == SensorType.StepCounter ? Sensor.StepCounter : null;

        /// <summary>
        /// The rate is ignored and any non-null sensor registers the listener for steps, whereas
        /// Android delivers events for the given sensor at the requested rate.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
        {
            if (sensor == null)
            {
                return false;
            }
            Sensors.AddStepListener(listener);
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            Sensors.RemoveStepListener(listener);
        }
    }
}

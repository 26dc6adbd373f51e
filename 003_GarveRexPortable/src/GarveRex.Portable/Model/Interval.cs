using System;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// One interval of an interval training. It watches its recorder: after the delay given to Start it counts the run time
    /// or distance run, and when its size is reached it raises FinishedEvent with the split run during the interval.
    /// </summary>
    public abstract class Interval : IInterval
    {
        private readonly object _lock = new object();
        private TimerPCL.Timer _timer;
        private double _startTime;
        private double? _startDistance;
        private double _startNetRunTime;

        protected Interval(IntervalIntesity intensity)
        {
            Intensity = intensity;
        }

        public IntervalIntesity Intensity { get; set; }

        public bool Active { get; private set; }

        public RunRecorder Recorder { get; set; }

        // seconds for a time interval, metres for a distance interval
        public abstract double Size { get; }

        public event EventHandler<EventSplitArgs> FinishedEvent;

        // what has been run of the interval, in the unit of Size
        protected abstract double Done(double time, double distance);

        public void Start()
        {
            Start(0);
        }

        public void Start(double delay)
        {
            _startTime = Recorder.RunTime + delay;
            _startDistance = null;
            Active = true;
            Recorder.CoordinateRecordedEvent += Recorder_CoordinateRecordedEvent;
            _timer = new TimerPCL.Timer(Check, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        public double Progress()
        {
            if (_startDistance == null)
                return 0;
            return Done(Recorder.RunTime - _startTime, Recorder.RunDistance - _startDistance.Value) / Size;
        }

        private void Recorder_CoordinateRecordedEvent(object sender, CoordinateRecordedEventArgs e)
        {
            Check();
        }

        private void Check()
        {
            HeartRateSplit split;
            lock (_lock)
            {
                if (!Active)
                    return;
                if (Recorder.isTracking && _startDistance == null)
                {
                    if (Recorder.RunTime < _startTime)
                        return;
                    _startDistance = Recorder.RunDistance;
                    _startNetRunTime = Recorder.NetRunTime;
                }
                if (Recorder.isTracking && Progress() < 1)
                    return;

                Active = false;
                _timer.Dispose();
                Recorder.CoordinateRecordedEvent -= Recorder_CoordinateRecordedEvent;
                if (!Recorder.isTracking)
                    return;
                split = new HeartRateSplit { Length = Recorder.RunDistance - _startDistance.Value, Time = Recorder.NetRunTime - _startNetRunTime };
            }

            if (FinishedEvent != null)
                FinishedEvent(this, new EventSplitArgs(split));
        }
    }
}

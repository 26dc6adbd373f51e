/*
 * Builds interval workouts and runs them. Static builders turn a runner's PaceCalculation into
 * named plans: lists of time-based and distance-based intervals mixing predicted-pace intensities
 * with fixed levels. An instance runs such a list in order against a RunRecorder. Start starts
 * recording if needed and begins the first interval. Each interval's FinishedEvent leads to
 * StartNextIntervalOrComplete, which unhooks it, reports its split, and then either starts the
 * next entry or ends the session with CompletedEvent. While the session is active, per-band
 * offsets can nudge intensity up or down; they are shared by all intervals and applied only when a
 * scaled intensity is asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarveRex.Portable.Model
{
	public class IntervalTrainingsession
	{

        /// <summary>
        /// Keys accepted by both IntervalsByName and Name; any other string makes both return null.
        /// </summary>
        public const string MARATHON_SPEED_BOOST = "MarathonSpeedBoost";
        public const string WALK_RUN_BEGINNER = "WalkRunBeginner";
        public const string PYRAMID = "PyramidDistance";
        public const string WEIGHT_BUSTER = "WeightBuster";
        public const string TEST_CUSTOM = "TestCustom";

        /// <summary>
        /// Builds a fresh list on each call, with intensities taken from the given pace. An unknown
        /// key returns null instead of throwing, so callers must check before constructing a
        /// session.
        /// </summary>
        public static List<Interval> IntervalsByName(string name, PaceCalculation paceCalculation)
        {
            switch(name)
            {
                    case MARATHON_SPEED_BOOST:
                    return IntervalsMarathonSpeedworkBoost(paceCalculation);
                    case WALK_RUN_BEGINNER:
                    return IntervalsWalkRunBeginners(paceCalculation);
                    case PYRAMID:
                    return IntervalsPyramidDistance(paceCalculation);
                    case WEIGHT_BUSTER:
                    return IntervalsWeightBuster(paceCalculation);
                    case TEST_CUSTOM:
                    return CustomIntervalTraining(paceCalculation);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Display title for a workout key. It recognises the same keys as IntervalsByName and
        /// returns null for the rest.
        /// </summary>
        public static string Name(string name)
        {
            switch (name)
            {
                case MARATHON_SPEED_BOOST:
                    return "Marathon Speedwork Boost";
                case WALK_RUN_BEGINNER:
                    return "Beginner's Run and Walk";
                case PYRAMID:
                    return "Pyramid";
                case WEIGHT_BUSTER:
                    return "Weight Buster";
                case TEST_CUSTOM:
                    return "Bacon run choo choo";
                default:
                    return null;
            }
        }


		/// <summary>
		/// True from a Start with a non-empty list until Stop or the finish of the last interval.
		/// StartNextIntervalOrComplete ignores finished intervals while this is false.
		/// </summary>
		public bool Active { get; internal set;}
        /// <summary>
        /// Stop sets this even when the session never became active. Start clears it only when the
        /// list has at least one interval.
        /// </summary>
        public bool TrainingEnded { get; internal set; }

        private List<Interval> _intervals;
        /// <summary>
        /// Pending delay passed to the next interval's Start. StartInterval resets it to 0, so one
        /// DelayNextInterval call affects exactly one interval.
        /// </summary>
        private double _delay = 0;

        /// <summary>
        /// Offsets that IncreaseIntensity and DecreaseIntensity add to or subtract from, one per
        /// band. Nothing here bounds or resets them; they are applied at read time and never
        /// written into the intervals.
        /// </summary>
        private int _lowIntensityOffset = 0;
        private int _midIntensityOffset = 0;
        private int _highIntensityOffset = 0;

        /// <summary>
        /// Start throws if this is null, and StartInterval hands it to each interval so all of them
        /// record into the same run.
        /// </summary>
        public RunRecorder Recorder { get; set; }

        public static List<Interval> IntervalsMarathonSpeedworkBoost(PaceCalculation paceCalculation)
        {
            IntervalIntesity sub1600Intensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(1609));
            // Intensity predicted for a 100000 distance, used for the opening and closing two
            // minutes. If it falls in neither the low band nor the mid band, it is replaced by
            // fixed level 10.
            IntervalIntesity ultraIntensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(100000));

            if (ultraIntensity.IsLow == false && ultraIntensity.IsMid == false)
            {
                ultraIntensity = new IntervalIntesity(10);
            }

            // Two minutes at the base intensity, then eight pairs of distance 200 (one at the
            // intensity predicted for 1609, one at level 8), then two more minutes at the base.
            return new List<Interval>()
            { 
                new TimeInterval(new TimeSpan(0, 2, 0), ultraIntensity),
                // Speed intervals.
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(200, sub1600Intensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                // Warm down.
                new TimeInterval(new TimeSpan(0, 2, 0), ultraIntensity)
            };
        }

        public static List<Interval> IntervalsWalkRunBeginners(PaceCalculation paceCalculation)
        {
            var intervals = new List<Interval>();
            // Ten pairs of 30 seconds at the intensity predicted for 5000 and 90 seconds at level
            // 6, between five minutes at level 0 on each side: 5 + 10 × 2 + 5 = 30 minutes.
            IntervalIntesity easyIntensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(5000));


            intervals.Add(new TimeInterval(new TimeSpan(0, 5, 0), new IntervalIntesity(0)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 0, 30), easyIntensity));
            intervals.Add(new TimeInterval(new TimeSpan(0, 1, 30), new IntervalIntesity(6)));
            intervals.Add(new TimeInterval(new TimeSpan(0, 5, 0), new IntervalIntesity(0)));
            return intervals;
		}


        public static List<Interval> IntervalsPyramidTime(PaceCalculation paceCalculation)
        {
            IntervalIntesity easyIntensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(5000));
            // The 42200 used here is at least 42195, so McMillan.Factor takes it from its
            // 42195–50000 segment.
            IntervalIntesity marathonPace = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(42200));

            // Easy blocks of 1, 2, 3, 4, 5, 4, 3, 2 and 1 minutes, separated by level-8 blocks
            // (one of 1 minute, then seven of 2 minutes), between five-minute blocks at marathon
            // intensity: 5 + 25 + 15 + 5 = 50 minutes.
            return new List<Interval>()
            {
                new TimeInterval(new TimeSpan(0, 5, 0), marathonPace),

                new TimeInterval(new TimeSpan(0, 1, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 1, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 2, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 4, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 5, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 4, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 2, 0), easyIntensity),
                new TimeInterval(new TimeSpan(0, 2, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 1, 0), easyIntensity),

                new TimeInterval(new TimeSpan(0, 5, 0), marathonPace)
            };
        }

        public static List<Interval> IntervalsPyramidDistance(PaceCalculation paceCalculation)
        {
            IntervalIntesity easyIntensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(5000));

            // Easy legs of 400, 800, 1200, 1600, 1200, 800 and 400, each followed by a level-8 leg
            // half as long. That makes 6400 easy plus 3200 hard between five-minute blocks at
            // level 0.
            return new List<Interval>()
            {
                new TimeInterval(new TimeSpan(0, 5, 0), new IntervalIntesity(0)),

                new DistanceInterval(400, easyIntensity),
                new DistanceInterval(200, new IntervalIntesity(8)),
                new DistanceInterval(800, easyIntensity),
                new DistanceInterval(400, new IntervalIntesity(8)),
                new DistanceInterval(1200, easyIntensity),
                new DistanceInterval(600, new IntervalIntesity(8)),
                new DistanceInterval(1600, easyIntensity),
                new DistanceInterval(800, new IntervalIntesity(8)),
                new DistanceInterval(1200, easyIntensity),
                new DistanceInterval(600, new IntervalIntesity(8)),
                new DistanceInterval(800, easyIntensity),
                new DistanceInterval(400, new IntervalIntesity(8)),
                new DistanceInterval(400, easyIntensity),
                new DistanceInterval(200, new IntervalIntesity(8)),

                new TimeInterval(new TimeSpan(0, 5, 0), new IntervalIntesity(0))
            };
        }

        public static List<Interval> IntervalsWeightBuster(PaceCalculation paceCalculation)
        {
            IntervalIntesity tenKIntensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(10000));

            // Five minutes at level 1, six pairs of three minutes (one at the intensity predicted
            // for 10000, one at level 8), then five minutes at level 0: 5 + 36 + 5 = 46 minutes.
            return new List<Interval>()
            {
                new TimeInterval(new TimeSpan(0, 5, 0), new IntervalIntesity(1)),
                new TimeInterval(new TimeSpan(0, 3, 0), tenKIntensity),
                new TimeInterval(new TimeSpan(0, 3, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), tenKIntensity),
                new TimeInterval(new TimeSpan(0, 3, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), tenKIntensity),
                new TimeInterval(new TimeSpan(0, 3, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), tenKIntensity),
                new TimeInterval(new TimeSpan(0, 3, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), tenKIntensity),
                new TimeInterval(new TimeSpan(0, 3, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 3, 0), tenKIntensity),
                new TimeInterval(new TimeSpan(0, 3, 0), new IntervalIntesity(8)),
                new TimeInterval(new TimeSpan(0, 5, 0), new IntervalIntesity(0)),
            };
        }

        public static List<Interval> CustomIntervalTraining(PaceCalculation paceCalculation)
        {
            IntervalIntesity tenKIntensity = IntervalIntesity.PaceToIntensity(paceCalculation.NormalisedPace(10000));

            // Five distance-400 efforts at level 13 separated by four two-minute blocks at level
            // 10. Before them come two minutes at level 0; after them, 30 seconds at level 25 and
            // five minutes at level 0.
            return new List<Interval>()
            {
                new TimeInterval(TimeSpan.FromMinutes(2), new IntervalIntesity(0)),
                new DistanceInterval(400, new IntervalIntesity(13)),
                new TimeInterval(TimeSpan.FromMinutes(2), new IntervalIntesity(10)),
                new DistanceInterval(400, new IntervalIntesity(13)),
                new TimeInterval(TimeSpan.FromMinutes(2), new IntervalIntesity(10)),
                new DistanceInterval(400, new IntervalIntesity(13)),
                new TimeInterval(TimeSpan.FromMinutes(2), new IntervalIntesity(10)),
                new DistanceInterval(400, new IntervalIntesity(13)),
                new TimeInterval(TimeSpan.FromMinutes(2), new IntervalIntesity(10)),
                new DistanceInterval(400, new IntervalIntesity(13)),
                new TimeInterval(TimeSpan.FromSeconds(30), new IntervalIntesity(25)),
                new TimeInterval(TimeSpan.FromMinutes(5), new IntervalIntesity(0)),
            };
        }

        /// <summary>
        /// Pairs the list with a new RunRecorder built from null. Start begins recording on it
        /// unless it is already tracking.
        /// </summary>
        public IntervalTrainingsession(List<Interval> intervals) :this( intervals, new RunRecorder(null))
        {
            
        }

		/// <summary>
		/// Keeps the caller's list itself rather than a copy, so changes the caller makes to it are
		/// seen by IndexOf and the index lookup while the session runs. The session starts
		/// inactive.
		/// </summary>
		public IntervalTrainingsession(List<Interval> intervals, RunRecorder recorder)
		{
            _intervals = intervals;
            Active = false;
            this.Recorder = recorder;
		}

        public List<Interval> Intervals
        {
            get
            {
                return _intervals;
            }
        }

        /// <summary>
        /// Only stores the value. It takes effect at the next StartInterval, whether that comes
        /// from Start or from an interval finishing, and is then cleared; calling this twice before
        /// then keeps only the last value.
        /// </summary>
        public void DelayNextInterval(double delay)
        {
            _delay = delay;
        }

        /// <summary>
        /// Raised with ActuallyCompleted true after the last interval finishes, or with false from
        /// Stop on an active session. An already inactive session raises neither.
        /// </summary>
        public event EventHandler<IntervalTrainingCompletedEventArgs> CompletedEvent;

        /// <summary>
        /// Raised for each finished interval, before the next interval starts, with that interval's
        /// split.
        /// </summary>
        public event EventHandler<CompletedIntervalArgs> CompletedIntervalEvent;
        public event EventHandler<StartedIntervalArgs> StartedIntervalEvent;
        
   
        /// <summary>
        /// Throws when Recorder is null; otherwise awaits StartRun unless the recorder is already
        /// tracking. With an empty list it returns after that step, leaving Active false, so
        /// neither interval events nor CompletedEvent follow.
        /// </summary>
        public async Task Start()
        {
            if (Recorder == null)
            {
                throw new InvalidOperationException("Cannot start interval training without a valid run recorder.");
            }

            if (!Recorder.isTracking)
            {
                await Recorder.StartRun();
            }

            if (_intervals.Count > 0)
            {
                Interval interval = _intervals.First();
                StartInterval(interval);
                this.TrainingEnded = false;
                this.Active = true;
            }
        }

        /// <summary>
        /// Sets TrainingEnded first, so it is true even for a session that never started. The rest
        /// runs only while the session is active, so a second Stop, or a Stop after completion,
        /// raises nothing.
        /// </summary>
        public void Stop()
        {
            this.TrainingEnded = true;

            if (!Active)
            {
                return;
            }

            Active = false;

            if (CurrentInterval != null)
            {
                // Unhooks the running interval so that its later finish cannot start another
                // interval. The handler's check on Active covers the same case.
                CurrentInterval.FinishedEvent -= StartNextIntervalOrComplete;
            }
            
            
            if (CompletedEvent != null)
            {
                // False tells subscribers the plan was cut short; the handler sends true when the
                // last interval finishes.
                CompletedEvent(this, new IntervalTrainingCompletedEventArgs() { ActuallyCompleted = false });
            }
        }

        /// <summary>
        /// Attaches the shared recorder and the finish handler before calling interval.Start, so
        /// the interval records into this run and its finish is caught. It then records
        /// CurrentInterval and uses up the pending delay.
        /// </summary>
        private void StartInterval(Interval interval)
        {
            interval.Recorder = Recorder;
            interval.FinishedEvent += StartNextIntervalOrComplete;
            interval.Start(_delay);
            CurrentInterval = interval;

            _delay = 0;

            if (StartedIntervalEvent != null)
            {
                // Raised only after CurrentInterval points at the new interval, so handlers can
                // read it or call CurrentScaledIntesity.
                StartedIntervalEvent(this, new StartedIntervalArgs(interval));
            }
        }

        /// <summary>
        /// Handler for each interval's FinishedEvent. After Stop or completion it does nothing.
        /// Otherwise it unhooks the sender so it cannot advance the session twice, reports its
        /// split, and uses the sender's position in the list to choose what follows.
        /// </summary>
        private void StartNextIntervalOrComplete(object sender, EventSplitArgs e)
        {
            if (!Active)
            {
                return;
            }

            (sender as Interval).FinishedEvent -= StartNextIntervalOrComplete;

            if (CompletedIntervalEvent != null)
            {
                CompletedIntervalEvent(this, new CompletedIntervalArgs(e.Split, sender as Interval));
            }

            int index = _intervals.IndexOf(sender as Interval);
            // With five intervals, finishing index 4 gives 4 + 1 == 5 and completes the session;
            // finishing index 2 starts index 3.
            if (index + 1 == _intervals.Count)
            {
                // Active is cleared before CompletedEvent is raised, so handlers see a finished
                // session, and a stray later finish is ignored.
                Active = false;
                TrainingEnded = true;
                if (CompletedEvent != null)
                {
                    CompletedEvent(this, new IntervalTrainingCompletedEventArgs() { ActuallyCompleted = true });
                }
            }
            else
            {
                Interval interval = _intervals[index + 1];
                StartInterval(interval);
            }
        }

        /// <summary>
        /// Set in StartInterval and null before the first interval starts. After completion or Stop
        /// it still points at the last interval started.
        /// </summary>
        public Interval CurrentInterval { get; internal set; }

        /// <summary>
        /// Throws unless active. The band is chosen from the current interval's unscaled Intensity,
        /// and that band's offset goes up by one, so every interval in the same band is affected,
        /// not just this one. High and max share an offset, as do low and min; an intensity in none
        /// of these bands changes nothing.
        /// </summary>
        public void IncreaseIntensity()
        {
            if (!Active)
                throw new InvalidOperationException("Cannot change intensity if interval training not active.");
					
            if (CurrentInterval.Intensity.IsHigh || CurrentInterval.Intensity.IsMax)
            {
                 _highIntensityOffset += 1;
            }
            else if (CurrentInterval.Intensity.IsMid)
            {
                _midIntensityOffset += 1;
            }
            else if (CurrentInterval.Intensity.IsLow || CurrentInterval.Intensity.IsMin)
            {
                _lowIntensityOffset += 1;
            }
        }

        /// <summary>
        /// Mirror of IncreaseIntensity, subtracting one from the band's offset. Offsets can go
        /// below zero.
        /// </summary>
        public void DecreaseIntensity()
        {
            if (!Active)
                throw new InvalidOperationException("Cannot change intensity if interval training not active.");

            if (CurrentInterval.Intensity.IsHigh || CurrentInterval.Intensity.IsMax)
            {
                _highIntensityOffset -= 1;
            }
            else if (CurrentInterval.Intensity.IsMid)
            {
                _midIntensityOffset -= 1;
            }
            else if (CurrentInterval.Intensity.IsLow || CurrentInterval.Intensity.IsMin)
            {
                _lowIntensityOffset -= 1;
            }
        }

        /// <summary>
        /// Applies the three shared offsets to an interval's stored intensity without changing it;
        /// the result depends on the offsets in force at the moment of the call.
        /// </summary>
        public IntervalIntesity ScaledIntensity(Interval interval)
        {
            return interval.Intensity.ScaledIntensity(_lowIntensityOffset, _midIntensityOffset, _highIntensityOffset);
        }

        /// <summary>
        /// Same as ScaledIntensity(CurrentInterval). CurrentInterval is null until the first
        /// interval has started.
        /// </summary>
        public IntervalIntesity CurrentScaledIntesity()
        {
           return CurrentInterval.Intensity.ScaledIntensity(_lowIntensityOffset, _midIntensityOffset, _highIntensityOffset);
        }

        
	}
}

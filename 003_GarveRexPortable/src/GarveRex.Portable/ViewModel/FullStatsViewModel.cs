/*
 * Loads runs and personal records through the Azure mobile client service and turns them into
 * bindable statistics for a full-stats screen. SetupRunsAndRecords drives the flow. Runs are
 * fetched first because every later step reads _runs. Best times per distance and per track
 * orientation then go into staging lists, and three weekly series (distance, minutes, average
 * heart rate) are built with empty weeks filled in. Records reach the bound collections only when
 * TellUIAboutData runs on the main thread. The Show flags are derived from collection counts, and
 * the axis maximums from collection contents.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GarveRex.Portable.Model;
using Microsoft.WindowsAzure.MobileServices;
using System.Linq;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Services;
using System;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.Model.Helpers;
using System.Globalization;
using System.Threading.Tasks;

namespace GarveRex.Portable.ViewModel
{
    [Preserve(AllMembers = true)]
    public class FullStatsViewModel : MvxViewModel
    {
        /// <summary>
        /// The single source for every table read; set once in the constructor.
        /// </summary>
        private readonly IAzureMobileClientService _azureService;
        
        public event EventHandler LoadDataEvent;
        public event EventHandler SetupCompleted;
        public event EventHandler GraphDataReadyEvent;

        /// <summary>
        /// Runs from the last FindRuns call. FindRecords joins records to them by Id and the three
        /// weekly series group them, so FindRuns must finish before any of those run.
        /// </summary>
        private List<Run> _runs = new List<Run>();

        /// <summary>
        /// Bound record collections, filled only by TellUIAboutData from the staging lists below.
        /// </summary>
        private ObservableCollection<RecordListItem> _records = new ObservableCollection<RecordListItem>();
        private ObservableCollection<LapRecordListItem> _trackRecords = new ObservableCollection<LapRecordListItem>();

        private ObservableCollection<WeeklyEffort> _distancesPerWeekData = new ObservableCollection<WeeklyEffort>();
        private ObservableCollection<MinutesTrained> _minutesTrainedData = new ObservableCollection<MinutesTrained>();
        private ObservableCollection<StatsAverageHr> _averageHrData = new ObservableCollection<StatsAverageHr>();

        /// <summary>
        /// Staging lists that FindRecords fills without touching bound collections; TellUIAboutData
        /// later copies them over on the main thread.
        /// </summary>
        private List<LapRecordListItem> _lapRecordList = new List<LapRecordListItem>();
        private List<RecordListItem> _recordList = new List<RecordListItem>();

        public FullStatsViewModel(IAzureMobileClientService azureService)
        {
            _azureService = azureService;

            // Every change, including each Clear and Add in TellUIAboutData, re-raises the
            // matching Show flag so views bound to it update.
            _trackRecords.CollectionChanged += (s, e) => RaisePropertyChanged(() => ShowTrackRecords);
            _records.CollectionChanged += (s, e) => RaisePropertyChanged(() => ShowRecords);
        }

        /// <summary>
        /// Records need _runs to attach Run and Date, so FindRuns is awaited before FindRecords,
        /// and both complete before the weekly series group _runs.
        /// </summary>
        public async Task SetupRunsAndRecords()
        {
            await FindRuns();
            await FindRecords();

            FindDistancePerWeekData();
            FindMinutesTrained();
            FindAverageHr();

            // GraphDataReadyEvent passes null args and SetupCompleted a fresh EventArgs. Both fire
            // before the queued TellUIAboutData and before FindDistancePerWeekData's queued update
            // may have run, so handlers cannot assume Records, TrackRecords or
            // DistancesPerWeekData are filled yet.
            if (GraphDataReadyEvent != null)
                GraphDataReadyEvent(this, null);
            if (SetupCompleted != null)
                SetupCompleted(this, new EventArgs());
            
            Dispatcher.RequestMainThreadAction(TellUIAboutData);
        }

        /// <summary>
        /// Clears and refills the bound collections from the staging lists, then raises
        /// DetailedStatistics now that _runs is loaded.
        /// </summary>
        public void TellUIAboutData()
        {
            _records.Clear();
            foreach (RecordListItem record in _recordList)
            {
                _records.Add(record);
            }
            _trackRecords.Clear();
            foreach (LapRecordListItem record in _lapRecordList)
            {
                _trackRecords.Add(record);
            }

            RaisePropertyChanged(() => DetailedStatistics);
        }

        public async Task FindRuns()
        {
            // Replaces the whole list with every synced run; nothing is filtered here.
            _runs = await _azureService.GetSyncedTableListAsync<Run>();
        }

        public async Task FindRecords()
        {
            // Clearing first makes a repeated call rebuild the lists rather than append
            // duplicates.
            _recordList.Clear();
            _lapRecordList.Clear();

            List<Record> records = await _azureService.GetSyncedTableListAsync<Record>();
            // Excluded records are dropped before grouping, so they never count as best or
            // second-best time.
            List<Record> filteredRecords = records.Where(r => !r.IsExcluded).ToList();

            foreach (Record rec in filteredRecords)
            {
                // A record whose RunId matches no loaded run keeps a null Run and is skipped by
                // the grouping below.
                rec.Run = _runs.FirstOrDefault(r => r.Id == rec.RunId);
            }

            // Groups the remaining records by Distance in ascending order; each group carries the
            // run id and run start of its fastest record.
            foreach (var distGroup in filteredRecords.OrderBy(r => r.Distance).Where(r => r.Run != null).GroupBy(r => r.Distance).Select(g => new { Title = g.Key, Times = g, RunId = g.OrderBy(r => r.Time).First().RunId, Date = g.OrderBy(r => r.Time).First().Run.Start }).ToList())
            {
                // Sorted ascending, so index 0 is the record time and index 1, if present, the
                // next best.
                List<Record> times = distGroup.Times.OrderBy(r => r.Time).ToList();

                // Improvement is the gap to the next best time. For example, times 300, 310 and
                // 320 give Time 300 and Improvement 10, and a distance with a single record gets
                // 0.
                _recordList.Add(new RecordListItem()
                    {
                        Title = distGroup.Title,
                        Time = times[0].Time,
                        Improvement = times.Count > 1 ? times[1].Time - times[0].Time : 0,
                        RunId = distGroup.RunId,
                        Date = distGroup.Date
                    });
            }

            // Excluded track records are dropped; tracks are read unfiltered and used only to look
            // up Track by id.
            List<TrackRecord> trackRecords = (await _azureService.GetSyncedTableListAsync<TrackRecord>()).Where(tr => !tr.IsExcluded).ToList();
            List<Track> tracks = await _azureService.GetSyncedTableListAsync<Track>();

            foreach (TrackRecord trackRecord in trackRecords)
            {
                trackRecord.Run = _runs.FirstOrDefault(r => r.Id == trackRecord.RunId);
                trackRecord.Track = tracks.FirstOrDefault(t => t.Id == trackRecord.TrackId);
            }

            // Summarises Orientation -1 records with a loaded run per track id, in track-name
            // order. Time is the group minimum, and Date and RunId come from that same fastest
            // record.
            var clockList = trackRecords.Where(tr => tr.Orientation == -1 && tr.Run != null).OrderBy(tr => tr.Track.Name).GroupBy(tr => tr.Track.Id).Select(g => new { Key = g.Key, Times = g, Name = g.First().Track.Name, Orientation = -1, Time = g.Min(r => r.Time), Date = g.OrderBy(r => r.Time).First().Run.Start, RunId = g.OrderBy(r => r.Time).First().RunId }).ToList();
            // The same summary for Orientation 1, so one track can have up to two summaries, one
            // per orientation.
            var counterclockList = trackRecords.Where(tr => tr.Orientation == 1 && tr.Run != null).OrderBy(tr => tr.Track.Name).GroupBy(tr => tr.Track.Id).Select(g => new { Key = g.Key, Times = g, Name = g.First().Track.Name, Orientation = 1, Time = g.Min(r => r.Time), Date = g.OrderBy(r => r.Time).First().Run.Start, RunId = g.OrderBy(r => r.Time).First().RunId }).ToList();

            // Distinct track ids: those with -1 records first in name order, then ids that only
            // have 1 records.
            IEnumerable<string> trackIds = clockList.Select(i => i.Key).Union(counterclockList.Select(i => i.Key));

            // Both summaries together in name order; a track with both orientations has two
            // entries sharing one Key.
            var trackList = clockList.Union(counterclockList).OrderBy(r => r.Name);

            // Walking by id keeps both orientations of a track next to each other in
            // _lapRecordList.
            foreach (string id in trackIds)
            {
                foreach (var track in trackList.Where(r => r.Key == id))
                {
                    // The gap between the two fastest times within this orientation, or 0 when it
                    // has only one time.
                    double improvement = 0;
                    if (track.Times.Count() > 1)
                    {
                        List<TrackRecord> times = track.Times.OrderBy(r => r.Time).ToList();
                        improvement = times[1].Time - times[0].Time;
                    }

                    // The name comes from the -1 summary when the track has one, otherwise from
                    // the 1 summary.
                    _lapRecordList.Add(new LapRecordListItem()
                        {
                            Name = (clockList.Any(r => r.Key == id)) ? clockList.First(r => r.Key == id).Name : counterclockList.First(r => r.Key == id).Name,
                            Time = track.Time,
                            Orientation = track.Orientation,
                            Date = track.Date,
                            Improvement = improvement,
                            RunId = track.RunId
                        });
                }
            }
        }

        /// <summary>
        /// Builds one WeeklyEffort per week with runs, summing Length and Duration. Each week is
        /// keyed by the StartOfWeek date using the current culture's first day of week.
        /// </summary>
        public void FindDistancePerWeekData()
        {
            List<WeeklyEffort> stats = _runs.GroupBy(r => r.Start.StartOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)).OrderBy(g => g.ElementAt(0).Start).Select(g => new WeeklyEffort { WeeklyDistance = g.Sum(r => r.Length), WeeklyTime = g.Sum(r => r.Duration), Date = g.Key }).ToList();

            if (stats.Count > 0)
            {
                stats.OrderBy(s => s.Date);
                // time starts one week before the first entry, so the first AddDays(7) lands
                // exactly on it.
                DateTime time = stats[0].Date.AddDays(-7);

                // j counts inserted placeholders, so stats[i + j] is always the i-th original week
                // as the list grows. Example with weeks at W and W + 14 days: i = 0 reaches W
                // without inserting; i = 1 steps to W + 7, inserts a zero week at index 1, sets j
                // to 1, then stops at W + 14.
                for (int i = 0, j = 0, count = stats.Count; i < count; i++)
                {
                    WeeklyEffort r = stats[i + j];
                    while (r.Date > (time = time.AddDays(7)))
                    {
                        stats.Insert(i + j++, new WeeklyEffort { WeeklyDistance = 0, WeeklyTime = 0, Date = time });
                    }
                }

                // Pads zero weeks after the last run while the next week start is before now, so
                // the chart reaches the current week.
                while ((time = time.AddDays(7)) < DateTime.Now)
                {
                    stats.Add(new WeeklyEffort { WeeklyDistance = 0, WeeklyTime = 0, Date = time });
                }
            }

            // The bound collection is changed on the main thread, and the dependent properties are
            // raised only after it is full.
            Dispatcher.RequestMainThreadAction(() =>
                {
                    _distancesPerWeekData.Clear();
                    foreach (WeeklyEffort stat in stats)
                    {
                        _distancesPerWeekData.Add(stat);
                    }
                
                    RaisePropertyChanged(() => MaxWeeklyDistanceForView);
                    RaisePropertyChanged(() => Zoom);
                    RaisePropertyChanged(() => ShowWeeklyDistances);
                    RaisePropertyChanged(() => DistancesPerWeekData);
                });
        }

        /// <summary>
        /// Uses the same weekly grouping and gap filling, summing Duration / 60.0 per week; runs of
        /// 1800 and 2400 in one week give 70. Unlike the distance series, it changes the bound
        /// collection on the calling thread.
        /// </summary>
        private void FindMinutesTrained()
        {
            _minutesTrainedData.Clear();
            var stats = _runs.GroupBy(r => r.Start.StartOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)).OrderBy(g => g.ElementAt(0).Start).Select(g => new MinutesTrained { Minutes = g.Sum(r => r.Duration / 60.0), Date = g.Key }).ToList();

            if (stats.Count > 0)
            {
                stats.OrderBy(s => s.Date);
                DateTime time = stats[0].Date.AddDays(-7);

                for (int i = 0, j = 0, count = stats.Count; i < count; i++)
                {
                    MinutesTrained r = stats[i + j];
                    while (r.Date > (time = time.AddDays(7)))
                    {
                        stats.Insert(i + j++, new MinutesTrained { Minutes = 0, Date = time });
                    }
                }

                while ((time = time.AddDays(7)) < DateTime.Now)
                {
                    stats.Add(new MinutesTrained { Minutes = 0, Date = time });
                }
            }

            foreach (MinutesTrained stat in stats)
            {
                _minutesTrainedData.Add(stat);
            }

            RaisePropertyChanged(() => MinutesTrainedData);
            RaisePropertyChanged(() => MinutesTrainedVerticalAxisMaximum);
            RaisePropertyChanged(() => ShowMinutesTrained);
        }

        private void FindAverageHr()
        {
            _averageHrData.Clear();
            // Only runs with a positive AverageHeartrate count. Each week is the plain mean of its
            // runs' values, so 140 and 150 give 145 whatever the durations. Filled-in weeks get 0.
            var stats = _runs.Where(r => r.AverageHeartrate > 0).GroupBy(r => r.Start.StartOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)).OrderBy(g => g.ElementAt(0).Start).Select(g => new StatsAverageHr { AverageHr = g.Average(r => r.AverageHeartrate), Date = g.Key }).ToList();

            if (stats.Count > 0)
            {
                stats.OrderBy(s => s.Date);
                DateTime time = stats[0].Date.AddDays(-7);

                for (int i = 0, j = 0, count = stats.Count; i < count; i++)
                {
                    StatsAverageHr r = stats[i + j];
                    while (r.Date > (time = time.AddDays(7)))
                    {
                        stats.Insert(i + j++, new StatsAverageHr { AverageHr = 0, Date = time });
                    }
                }

                while ((time = time.AddDays(7)) < DateTime.Now)
                {
                    stats.Add(new StatsAverageHr { AverageHr = 0, Date = time });
                }
            }

            foreach (StatsAverageHr stat in stats)
            {
                _averageHrData.Add(stat);
            }

            RaisePropertyChanged(() => AverageHrData);
            RaisePropertyChanged(() => AverageHrVerticalAxisMaximum);
            RaisePropertyChanged(() => ShowAverageHr);
        }

        /// <summary>
        /// Each property returns the same instance for the view model's lifetime; the collections
        /// are cleared and refilled rather than replaced, so bindings stay attached.
        /// </summary>
        public ObservableCollection<WeeklyEffort> DistancesPerWeekData
        {
            get { return _distancesPerWeekData; }
        }

        public ObservableCollection<MinutesTrained> MinutesTrainedData
        {
            get { return _minutesTrainedData; }
        }

        public ObservableCollection<StatsAverageHr> AverageHrData
        {
            get { return _averageHrData; }
        }

        public ObservableCollection<RecordListItem> Records
        {
            get { return _records; }
        }

        public ObservableCollection<LapRecordListItem> TrackRecords
        {
            get { return _trackRecords; }
        }

        /// <summary>
        /// Constant 0, raised with the distance data so bound charts re-read it.
        /// </summary>
        public int Zoom
        {
            get
            {
                return 0;
            }
        }

        public Point PanOffset
        {
            get { return new Point(-10000000, 1); }
        }

        /// <summary>
        /// Places the axis top 25% above the largest week, so 40 gives 50; with no data it is 0.
        /// </summary>
        public double MaxWeeklyDistanceForView
        {
            get
            {
                if (_distancesPerWeekData == null || _distancesPerWeekData.Count == 0)
                {
                    return 0;
                }
                return _distancesPerWeekData.Max(w => w.WeeklyDistance) * 1.25;
            }
        }

        /// <summary>
        /// Uses the same 25% headroom over the busiest week's minutes, and 0 when the series is
        /// empty.
        /// </summary>
        public double MinutesTrainedVerticalAxisMaximum
        {
            get
            {
                if (_minutesTrainedData == null || _minutesTrainedData.Count == 0)
                {
                    return 0;
                }
                return _minutesTrainedData.Max(m => m.Minutes) * 1.25;
            }
        }

        /// <summary>
        /// Uses the same 25% headroom over the highest weekly average, and 0 when no run had a
        /// heart rate.
        /// </summary>
        public double AverageHrVerticalAxisMaximum
        {
            get
            {
                if (_averageHrData == null || _averageHrData.Count == 0)
                {
                    return 0;
                }
                return _averageHrData.Max(h => h.AverageHr) * 1.25;
            }
        }

        public bool DetailedStatistics
        {
            // True once FindRuns has loaded any run; views learn of it when TellUIAboutData raises
            // it.
            get { return _runs.Count > 0; }
        }

        public bool ShowTrackRecords
        {
            get { return _trackRecords.Count > 0; }
        }

        public bool ShowRecords
        {
            get { return _records.Count > 0; }
        }

        public bool ShowWeeklyDistances
        {
            get { return _distancesPerWeekData.Count > 0; }
        }

        public bool ShowMinutesTrained
        {
            get { return _minutesTrainedData.Count > 0; }
        }

        public bool ShowAverageHr
        {
            get { return _averageHrData.Count > 0; }
        }

        public void FireLoadDataEvent()
        {
            // Raises LoadDataEvent with null args, and does nothing when no handler is attached.
            if (LoadDataEvent != null)
            {
                LoadDataEvent(this, null);
            }
        }

        public void GoBack()
        {
            // Closes this view model through MvvmCross navigation.
            Close(this);
        }
    }
}

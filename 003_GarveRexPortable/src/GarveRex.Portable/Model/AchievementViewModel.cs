/*
 * A plain data holder for one achievement. It has flags for personal record, lap record and goal,
 * along with improvement, time, distance, track name, orientation, run id and date. It has no
 * behaviour of its own.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class AchievementViewModel
    {
        public bool IsPersonalRecord { get; set; }
        public bool IsLapRecord { get; set; }
        public bool IsGoal { get; set; }
        public double Improvement { get; set; }
        public double Time { get; set; }
        public int Distance { get; set; }
        public string Trackname { get; set; }
        public int Orientation { get; set; }
        public string RunId { get; set; }
        public DateTime Date { get; set; }
    }
}

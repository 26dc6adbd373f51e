using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Platform;
using Newtonsoft.Json;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// A piece of gear (shoes, a heart rate monitor or other), stored in the GearDto table. Its mileage is the base mileage
    /// the user entered plus the length of the runs linked to it by Gear2Run; shoes also count the steps of those runs.
    /// </summary>
    [Preserve(AllMembers = true)]
    [DataTable("GearDto")]
    public class Gear : BaseEntity, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public static async Task<List<Gear>> GetCalculatedGearItems()
        {
            var azureService = Mvx.Resolve<IAzureMobileClientService>();
            var gears = await azureService.GetSyncedTableListAsync<Gear>();
            var gear2runs = await azureService.GetSyncedTableListAsync<Gear2Run>();
            var runs = await azureService.GetSyncedTableListAsync<Run>();

            foreach (var gear in gears)
            {
                var gearRuns = runs.Where(r => gear2runs.Any(g2r => g2r.GearId == gear.Id && g2r.RunId == r.Id)).ToList();
                gear.Mileage = gear.BaseMileage + gearRuns.Sum(r => r.Length);
                if (gear.IsShoe)
                {
                    var stepRuns = gearRuns.Where(r => r.StepCount.HasValue).ToList();
                    gear.StepCount = stepRuns.Sum(r => r.StepCount.Value);
                    gear.NetStepCount = stepRuns.Where(r => !r.IsIntervalTrainingRun).Sum(r => r.StepCount.Value);
                    gear.NetStepTime = stepRuns.Where(r => !r.IsIntervalTrainingRun).Sum(r => r.Duration);
                }
            }
            return gears;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged("Name"); }
        }

        public GearType Type { get; set; }

        private bool _isDefault;
        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; NotifyPropertyChanged("IsDefault"); }
        }

        public string HrmDeviceId { get; set; }

        public string ImagePath { get; set; }

        // in metres, what the gear had run before it was used with the app (or as the user corrected it)
        public double BaseMileage { get; set; }

        private double _mileage;
        [JsonIgnore]
        public double Mileage
        {
            get { return _mileage; }
            set { _mileage = value; NotifyPropertyChanged("Mileage"); }
        }

        [JsonIgnore]
        public int StepCount { get; set; }

        // steps and seconds of the runs that were not interval trainings
        [JsonIgnore]
        public int NetStepCount { get; set; }

        [JsonIgnore]
        public int NetStepTime { get; set; }

        [JsonIgnore]
        public bool IsShoe
        {
            get { return Type == GearType.SHOES; }
        }

        [JsonIgnore]
        public bool IsHeartRateMonitor
        {
            get { return Type == GearType.HEARTRATEMONITOR; }
        }
    }
}

/*
 * Holds a reference performance as a distance and a pace (time per unit of distance) and predicts
 * pace and time for other distances by rescaling with McMillan.Factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.Model
{
    public class PaceCalculation
    {
        public double Distance { get; set; }

        public double Pace { get; set; }

        /// <summary>
        /// Loads the synced Record table and keeps the best time at each distance. It then picks
        /// the record whose pace, divided by its distance factor, is smallest, meaning the
        /// strongest performance once distance is allowed for. With no records it returns
        /// defaultValue, or 5000 at 0.36 when that is null.
        /// </summary>
        public static async Task<PaceCalculation> McMillanBaseOrDefault(IAzureMobileClientService azureService, PaceCalculation defaultValue = null)
        {
            List<Record> recordList = await azureService.GetSyncedTableListAsync<Record>();

            List<DistanceTime<int, double>> classifiedRecords;
            classifiedRecords = recordList
                                  .OrderBy(r => r.Distance)
                                  .GroupBy(r => r.Distance)
                                  .Select(g => new DistanceTime<int, double>(g.Key, g.Min(r => r.Time)))
                                  .ToList();

            if (classifiedRecords.Count > 0)
            {
                DistanceTime<int, double> bestRecord = classifiedRecords.OrderBy(r => r.Time / r.Distance / McMillan.Factor(r.Distance)).First();
                return new PaceCalculation() { Distance = bestRecord.Distance, Pace = bestRecord.Time / bestRecord.Distance };
            }

            return defaultValue != null ? defaultValue : new PaceCalculation() { Distance = 5000, Pace = 0.36 };
        }

        public static async Task<PaceCalculation> McMillanBaseOrDefault(IAzureMobileClientService azureService)
        {
            return await McMillanBaseOrDefault(azureService, null);
        }

        /// <summary>
        /// Worked example: Distance 5000 and Pace 0.36 give, for 10000, 0.36 / 1.176 × 1.22133 ≈
        /// 0.3739.
        /// </summary>
        public double NormalisedPace(double distance)
        {
            var myDistanceFactor = McMillan.Factor(Distance);
            var destinationDistanceFactor = McMillan.Factor(distance);
            return Pace / myDistanceFactor * destinationDistanceFactor;
        }

        public double PredictedTime(double distance)
        {
            // Continuing the example: 0.3739 × 10000 ≈ 3739 time units for 10000.
            return NormalisedPace(distance) * distance;
        }

    }
}

/*
 * Checks how Gear.GetCalculatedGearItems totals linked runs. Shoes and a monitor are stored with
 * three runs: Gear2Run rows link two runs to the shoes, one to the monitor, and leave the third
 * unlinked.
 */
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using MvvmCross.Platform;
using Xunit;

namespace GarveRex.Tests
{
    [Collection("Phone")]
    public class GearTests
    {
        [Fact]
        public async Task GearAddsTheRunsLinkedToItToItsBaseMileage()
        {
            Phone.Start();
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            var shoes = new Gear { Name = "shoes", Type = GearType.SHOES, BaseMileage = 1000 };
            var monitor = new Gear { Name = "belt", Type = GearType.HEARTRATEMONITOR };
            var easy = new Run { Length = 5000, Duration = 1500, StepCount = 4500 };
            var intervals = new Run { Length = 3000, Duration = 900, StepCount = 2800, Type = RunType.Interval };
            var other = new Run { Length = 10000 };
            await azure.InsertSyncedTableAsync(shoes);
            await azure.InsertSyncedTableAsync(monitor);
            await azure.InsertAllSyncedTableAsync(new[] { easy, intervals, other });
            await azure.InsertSyncedTableAsync(new Gear2Run { GearId = shoes.Id, RunId = easy.Id });
            await azure.InsertSyncedTableAsync(new Gear2Run { GearId = shoes.Id, RunId = intervals.Id });
            await azure.InsertSyncedTableAsync(new Gear2Run { GearId = monitor.Id, RunId = easy.Id });

            var gear = await Gear.GetCalculatedGearItems();

            var calculatedShoes = gear.Single(g => g.Name == "shoes");
            // 1000 base plus 5000 and 3000 from the linked runs; the unlinked 10000 m run is not
            // counted.
            Assert.Equal(9000, calculatedShoes.Mileage);
            Assert.Equal(7300, calculatedShoes.StepCount);
            // StepCount sums both runs (4500 + 2800 = 7300), while the net figures take only the
            // easy run and leave out the interval run.
            Assert.Equal(4500, calculatedShoes.NetStepCount);
            Assert.Equal(1500, calculatedShoes.NetStepTime);
            var calculatedMonitor = gear.Single(g => g.Name == "belt");
            Assert.Equal(5000, calculatedMonitor.Mileage);
            // The monitor gets the easy run's 5000 m but reports no steps, although that run has
            // 4500.
            Assert.Equal(0, calculatedMonitor.StepCount);
        }
    }
}

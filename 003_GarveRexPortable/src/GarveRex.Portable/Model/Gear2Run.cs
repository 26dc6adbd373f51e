using Microsoft.WindowsAzure.MobileServices;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// Links a piece of gear to a run it was used on (table Gear2RunDto).
    /// </summary>
    [Preserve(AllMembers = true)]
    [DataTable("Gear2RunDto")]
    public class Gear2Run : BaseEntity
    {
        public string RunId { get; set; }
        public string GearId { get; set; }
    }
}

/*
 * Gear categories numbered from one, so the default zero matches none.
 */
namespace GarveRex.Portable.Model
{
	public enum GearType
	{
		HEARTRATEMONITOR = 1,
		SHOES = 2,
		OTHER = 3,
	}
}

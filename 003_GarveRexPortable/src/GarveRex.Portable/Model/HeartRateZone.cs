/*
 * Five heart rate zones, from RECOVERY at zero to SPEED.
 */
namespace GarveRex.Portable.Model
{
	public enum HeartRateZone
	{
		RECOVERY = 0,
		LIGHT = 1,
		MODERATE = 2,
		HARD = 3,
		SPEED = 4,
	}
}

/*
 * A run segment; Pace and Speed are read-only, while the others are settable.
 */
namespace GarveRex.Portable.Model
{
	public interface ISplit
	{
		double Start { get; set; }
		double Length { get; set; }
		double Time { get; set; }
		double Pace { get; }
		double Speed { get; }
		bool IsLap { get; set; }
	}
}

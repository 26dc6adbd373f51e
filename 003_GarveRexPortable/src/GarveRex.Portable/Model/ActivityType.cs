/*
 * Motion states, with Idle as zero, the default value.
 */
namespace GarveRex.Portable.Model
{
	public enum ActivityType
	{
		Idle = 0,
		Walking = 1,
		Running = 2,
	}
}

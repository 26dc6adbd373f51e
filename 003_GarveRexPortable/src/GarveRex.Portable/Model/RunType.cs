/*
 * Run kinds; RunTypeToIconConverter maps each of them to an icon name.
 */
namespace GarveRex.Portable.Model
{
	public enum RunType
	{
		Standard = 0,
		Pacer = 1,
		Interval = 2,
	}
}

/*
 * Values follow alphabetical name order rather than compass order; None is zero.
 */
namespace GarveRex.Portable.Model
{
	public enum WeatherWindDirection
	{
		None = 0,
		East = 1,
		ENE = 2,
		ESE = 3,
		NE = 4,
		NNE = 5,
		NNW = 6,
		North = 7,
		NW = 8,
		SE = 9,
		South = 10,
		SSE = 11,
		SSW = 12,
		SW = 13,
		Variable = 14,
		West = 15,
		WNW = 16,
		WSW = 17,
	}
}

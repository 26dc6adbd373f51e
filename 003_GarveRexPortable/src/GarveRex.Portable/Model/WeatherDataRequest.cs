/*
 * Plain data carriers for a weather lookup: a request with a latitude and longitude, a response
 * with wind speed, temperature, wind direction and condition, and event arguments carrying a
 * success flag.
 */
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Model
{
    public class WeatherDataRequest
    {
        public double Latitude;
        public double Longitude;
    }

    public class WeatherDataResponse
    {
        public double Windspeed { get; set; }

        public double Temperature { get; set; }

        public WeatherWindDirection WindDirection { get; set; }

        public WeatherCondition WeatherCondition { get; set; }

    }

    public class WeatherDataEventArgs
    {
        public bool Success { get; set; }

        public WeatherDataEventArgs(bool successValue)
        {
            Success = successValue;
        }

    }
}

/*
 * Exposes a started event and a finished event carrying weather data for populating a run, plus a
 * semaphore created with one permit. A static helper fetches weather for a single coordinate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Model
{
    public class PopulateWeatherData
    {
        public event EventHandler<WeatherDataEventArgs> FinishedEvent;
        public event EventHandler StartedEvent;

        private SemaphoreSlim _ss = new SemaphoreSlim(1);

        public async void Populate(Run run)
        {
            
        }

        public static async Task<WeatherDataResponse> FetchWeatherForCoordinateAsync(Coordinate coordinate)
        {
            return null;
        }
    }
}

/*
 * Plain data carriers for an elevation exchange: a request listing coordinates, a response listing
 * elevations, and event arguments that report whether the exchange succeeded.
 */
using System.Collections.Generic;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Model
{
    public class ElevationDataRequest
    {
        public List<LatitudeLongitude> locations;
    }

    public class ElevationDataResponse
    {
        public List<double> elevations;
    }

    public class ElevationDataEventArgs
    {
        public bool Success { get; set; }

        public ElevationDataEventArgs(bool successValue)
        {
            Success = successValue;
        }

    }
}

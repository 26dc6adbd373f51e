/*
 * Binder returned from GarveRexService.OnBind that exposes the service instance. IsBound is set by
 * the connection when it connects and disconnects.
 */
using Android.Content;
using Android.Locations;
using Android.OS;

namespace GarveRex.Droid.Services.Background
{
	public class GarveRexServiceBinder : Binder
	{
		GarveRexService _garveRexService;

		public GarveRexService GarveRexService
		{ 
			get { return _garveRexService; }
		}

		public bool IsBound
		{
			get;
			set;
		}

		public GarveRexServiceBinder (GarveRexService garveRexService)
		{
			_garveRexService = garveRexService;
		}
	}
}

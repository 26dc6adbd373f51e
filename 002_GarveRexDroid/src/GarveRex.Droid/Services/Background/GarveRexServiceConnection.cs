/*
 * Receives the bound GarveRexService's binder and marks it bound. It then raises ServiceConnected,
 * which BackgroundRunRecorder forwards to tell listeners that the recorder is reachable. The event
 * arguments carry the raw IBinder.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace GarveRex.Droid.Services.Background
{
	public class ServiceConnectedEventArgs : EventArgs
	{
		public IBinder Binder
		{ 
			get;
			set;
		}
	}

	/// <summary>
	///     Used when connecting/disconnecting to a service;
	/// </summary>
	public class GarveRexServiceConnection : Java.Lang.Object, IServiceConnection, IJavaObject, IDisposable
	{
		GarveRexServiceBinder _binder;

		public GarveRexServiceBinder Binder
		{ 
			get { return _binder; }
			set { _binder = value; }
		}

		/// <summary>
		/// The empty default delegate lets the event be raised without a null check.
		/// </summary>
		public event EventHandler<ServiceConnectedEventArgs> ServiceConnected = delegate { };

		/// <summary>
		/// A null binder leaves Binder unset until OnServiceConnected supplies one.
		/// </summary>
		public GarveRexServiceConnection (GarveRexServiceBinder binder)
		{
				if (binder != null)
				{
					_binder = binder;
				}
		}
			
		public void OnServiceConnected (ComponentName name, IBinder service)
		{
			// Only a GarveRexServiceBinder is accepted. Any other binder leaves the state
			// unchanged and raises no event.
			var serviceBinder = service as GarveRexServiceBinder;
			if (serviceBinder != null)
			{
				_binder = serviceBinder;
				_binder.IsBound = true;

				// raise Service connected event
				ServiceConnected(this, new ServiceConnectedEventArgs{ Binder = service });
			}
		}

		public void OnServiceDisconnected (ComponentName name)
		{
			_binder.IsBound = false;
		}		
	}
}

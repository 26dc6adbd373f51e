/*
 * Starts, binds, unbinds and stops GarveRexService, so that a RunRecorder lives in the service
 * instead of in a screen. Start and stop work is chained onto one task, so each request runs only
 * after the previous one has finished. RunRecorder goes through the binder that the connection
 * receives, and BackgroundRunRecorderConnected signals when that binder is available.
 */
using System;
using System.Threading.Tasks;
using GarveRex.Droid.Services;
using Android.App;
using Android.Content;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Model;
using Plugin.CurrentActivity;

namespace GarveRex.Droid.Services.Background
{
	public class BackgroundRunRecorder : IBackgroundRunRecorder
    {
		/// <summary>
		/// This flag flips as soon as a start or stop is requested, before the queued work runs.
		/// That way a repeated call in the same state is ignored.
		/// </summary>
		bool _isRunning = false;
		Task _serviceTask = Task.FromResult(0);
        GarveRexServiceConnection _garveRexServiceConnection;

		public bool IsRunning
		{ 
            get { return _isRunning; }
        }

        /// <summary>
        /// This throws until the connection has received the service's binder, so it must be used
        /// only after BackgroundRunRecorderConnected has been raised.
        /// </summary>
        public RunRecorder RunRecorder
        {
            get
            {
                if (_garveRexServiceConnection.Binder == null)
                    throw new Exception("Service not bound yet");
				return _garveRexServiceConnection.Binder.GarveRexService.RunRecorder;
            }
            set 
            {
                if (_garveRexServiceConnection.Binder == null)
                    throw new Exception("Service not bound yet");
				_garveRexServiceConnection.Binder.GarveRexService.RunRecorder = value;
            }
        }

		public event EventHandler BackgroundRunRecorderConnected = delegate { };

		public void StartBackgroundService()
		{
			if (_isRunning)
				return;
			_isRunning = true;

			// the service's tasks run in the order they were asked for
			_serviceTask = _serviceTask.ContinueWith(previous =>
			{
				Application.Context.StartService(new Intent(Application.Context, typeof(GarveRexService)));

				// A new connection is made on each start, so Binder and the connected event belong
				// to the latest binding.
				_garveRexServiceConnection = new GarveRexServiceConnection(null);
				_garveRexServiceConnection.ServiceConnected += (object sender, ServiceConnectedEventArgs e) =>
				{
					BackgroundRunRecorderConnected(this, e);
				};

				var locationServiceIntent = new Intent(Application.Context, typeof(GarveRexService));
				// Because the service was also started explicitly, it keeps running after an
				// unbind until StopService is called.
				Application.Context.BindService(locationServiceIntent, _garveRexServiceConnection, Bind.AutoCreate);
			});
		}

		public void StopBackgroundService()
		{
			if (!_isRunning)
				return;
			_isRunning = false;

			_serviceTask = _serviceTask.ContinueWith(previous =>
			{
				var locationServiceIntent = new Intent(Application.Context, typeof(GarveRexService));
				// Both the unbind and the stop are needed, because a service that was both started
				// and bound stays alive until it is stopped and unbound.
				Application.Context.UnbindService(_garveRexServiceConnection);
				Application.Context.StopService(locationServiceIntent);
			});
		}
    }
}

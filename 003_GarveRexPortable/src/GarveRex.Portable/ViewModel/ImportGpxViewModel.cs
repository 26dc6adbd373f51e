using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.File;
using Nito.AsyncEx;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel
{
	/// <summary>
	/// Preserve asks the linker to keep every member of this view model.
	/// </summary>
	[Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
	public class ImportGpxViewModel : MvxViewModel
	{
		private IAzureMobileClientService _azureService;
		private IMvxFileStore _fileStore;
		private IMvxFileStoreAsync _fileStoreAsync;
		private IPopupService _popupService;
		private IAnalyticsLogger _analyticsLogger;

		public ImportGpxViewModel(IAzureMobileClientService azureService, IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync, IPopupService popupService, IAnalyticsLogger analyticsLogger)
		{
			_azureService = azureService;
			_fileStore = fileStore;
			_fileStoreAsync = fileStoreAsync;
			_popupService = popupService;
			_analyticsLogger = analyticsLogger;
		}
		
		/// <summary>
		/// Null or empty data shows the failure popup and returns to the main view without starting
		/// an import. Otherwise the import runs in the background, and this method returns before
		/// it finishes.
		/// </summary>
		public void ImportGpxFile(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				_popupService.ShowPopup("GPX Import", "GPX import failed. An error occurred while loading gpx data.", "OK", new Action(() =>
				{
					ShowViewModel<MainViewModel>();
				}), false);
				
				return;
			}

			NotifyTaskCompletion.Create(async () =>
			{
				await BeginImportAsync(data);
			});
		}

		/// <summary>
		/// Each exception type maps to its own message. Unknown exceptions replace the prefix
		/// entirely and are logged. Every outcome ends in a popup whose OK navigates to
		/// MainViewModel.
		/// </summary>
		private async Task BeginImportAsync(string data)
		{
			bool success = false;
			string errorMessage = "GPX import failed. ";
			
			try
			{
				await ProcessAndSaveGpxRun(data);
				success = true;

				_analyticsLogger.LogEvent("GPX_Import_Run");
			}
			catch (ArgumentException)
			{
				// No tracks or routes in the GPX file
				errorMessage += "GPX file does not contain aa route or track.";
			}
			catch (XmlException)
			{
				// Invalid XML
				errorMessage += "Invalid GPX data.";
			}
			catch (FormatException)
			{
				// Extra info that didn't import correctly
				errorMessage += "GPX format problems detected.";
			}
			catch (Exception e)
			{
				// Unknown error
				errorMessage = "An unknown error occurred.";
				GarveRex.Portable.Utilities.Globals.FireLogExceptionEvent(e, null);
			}

			if (success)
			{
				_popupService.ShowPopup("GPX Import", "Run successfully imported.", "OK", new Action(() =>
				{
					ShowViewModel<MainViewModel>();
				}), false);

			}
			else
			{
				_popupService.ShowPopup("GPX Import", errorMessage, "OK", new Action(() =>
				{
					ShowViewModel<MainViewModel>();
				}), false);
			}
		}

		private async Task ProcessAndSaveGpxRun(string data)
		{
			await _azureService.InitializeSyncContext();

			// Convert the GPX file into an XElement Object
			var doc = XElement.Parse(data);

			// Extract the namespace from GPX file
			XNamespace gpxNamespace = doc.GetDefaultNamespace();
			var trackPointExtensionNamespace = (XNamespace)"http://www.garmin.com/xmlschemas/TrackPointExtension/v1";
			// FirstOrDefault takes only the root element, so these cover every rte and trk in the
			// document.
			var results = doc.DescendantsAndSelf().Select(e => new
				{
					RouteElements = e.Descendants(gpxNamespace + "rte"),
					TrackElements = e.Descendants(gpxNamespace + "trk"),
				}).FirstOrDefault();

			List<XElement> mapPoints;
			// A route wins over tracks. Only the first route or first track is imported, with all
			// its points from every segment in document order.
			if (results.RouteElements.Count() > 0)
			{
				mapPoints = results.RouteElements.First().Descendants(gpxNamespace + "rtept").Select(p => p).ToList();
			}
			else if (results.TrackElements.Count() > 0)
			{
				mapPoints = results.TrackElements.First().Descendants(gpxNamespace + "trkpt").Select(p => p).ToList();
			}
			else
			{
				throw new ArgumentException("The file does not contain any tracks.");
			}

			// The first point overwrites both values. If the chosen route or track has no points,
			// the run keeps the current time and gets no coordinates.
			var runStart = DateTime.Now;
			var startTime = DateTime.Now;

			// Grab info about the track like name (some GPX files don't have a name)
			var trackname = doc.Elements(gpxNamespace + "trk").Elements(gpxNamespace + "name").Select(s => s.Value).FirstOrDefault();
			
			List<Coordinate> coordinates = new List<Coordinate>();

			XElement previousParent = null;
			for (var i = 0; i < mapPoints.Count; i++)
			{
				// Get map locations
				var mapPoint = mapPoints[i];
				var mapPointParent = mapPoint.Parent;

				// Check for additional data present in the node
				var pointChildren = mapPoint.Nodes().ToList();

				// Get the Time
				if (mapPoint.Element(gpxNamespace + "time") == null)
				{
					throw new ArgumentException("The point has no time coordinate.");
				}

				// A time ending in Z is parsed to local time, so Start holds local time and
				// StartUTC converts it back.
				var time = DateTime.Parse(mapPoint.Element(gpxNamespace + "time").Value, CultureInfo.InvariantCulture);

				// A point without a lat or lon attribute fails on a null reference and reaches the
				// generic error branch.
				var latstring = mapPoint.Attribute("lat").Value;
				var longstring = mapPoint.Attribute("lon").Value;
				var lat = Double.Parse(latstring, CultureInfo.InvariantCulture);
				var lon = Double.Parse(longstring, CultureInfo.InvariantCulture);
				
				// Get Elevation
				double? ele = null;
				if (mapPoint.Element(gpxNamespace + "ele") != null)
				{
					ele = Double.Parse(mapPoint.Element(gpxNamespace + "ele").Value, CultureInfo.InvariantCulture);
				}

				// Get HR
				var hr = 0;
				if (mapPoint.Element(gpxNamespace + "extensions") != null)
				{
					// Assuming they are always hr
					var hrElement = mapPoint.Element(gpxNamespace + "extensions").Descendants(trackPointExtensionNamespace + "hr").FirstOrDefault();
					if (hrElement != null)
					{
						hr = Int32.Parse(hrElement.Value, CultureInfo.InvariantCulture);
					}
				}

				// Calculate a delta from the last point to the current point
				float delta;
				// The first point, and the first point under each new parent such as a new trkseg,
				// gets delta 0. The gap between segments is therefore not counted. Other points
				// get seconds since the previous point: 10:00:00 then 10:00:05 gives 5.
				if (mapPointParent != previousParent)
				{
					// New track so delta is 0
					delta = 0;
				}
				else
				{
					delta = (float) time.Subtract(startTime).TotalSeconds;
				}

				// Correct for issues where the device attempts to upload bad timestamps
				delta = Math.Max(delta, 0);

				// Add to coordinates
				coordinates.Add(new Coordinate() { Order = i, Latitude = lat, Longitude = lon, Delta = delta, Altitude = ele, Heartrate = hr });

				// Keep track of point start time
				startTime = time;
				
				// Keep track of the start of the run
				previousParent = mapPointParent;
				if (i == 0)
				{
					// Do this separately because the first parent may be the first element in a track but not actually the first track
					runStart = time;
				}
			}

			// Create the Run object
			var run = new Run() { Start = runStart, StartUTC = runStart.ToUniversalTime() };
			// Inserted first so the run has an Id before the coordinates, the auxiliary data and
			// the coordinate file refer to it.
			await _azureService.InsertSyncedTableAsync(run);

			// Add the coordinates to this object and all of its previous objects
			foreach (var coordinate in coordinates)
			{
				run.AddCoordinate(coordinate);
			}

			// Call whatever maintenance tasks apply to older objects now
			await GarveRex.Portable.Utilities.MaintenanceTasks.generateAuxilliaryRunData(run, false, fireAddedRun: false);

			// Change the track name if it has one and the track still has a default name
			if (trackname != null)
			{
				run = await _azureService.GetSyncedSingleItemtAsync<Run>(run.Id);
				run.Track = await _azureService.GetSyncedSingleItemtAsync<Track>(run.TrackId);
				
				// Only a track whose name still starts with "Track " takes the GPX name; any other
				// name is kept.
				if (run.Track.Name.StartsWith("Track "))
				{
					run.Track.Name = trackname;
					run.Trackname = trackname;
					await _azureService.UpdateSyncedTableAsync(run.Track);
					await _azureService.UpdateSyncedTableAsync(run);
				}
			}

			// Save coordinates to file instead of to the database
			await SaveCoordinatesAsync(run.Id, coordinates);

			GarveRex.Portable.Utilities.Globals.addedRun(run);
		}

		/// <summary>
		/// Coordinates are stored as JSON in a file named after the run id under TRRuns, not in the
		/// synced tables. The folder is created if it is missing.
		/// </summary>
		private async Task SaveCoordinatesAsync(string runId, List<Coordinate> coordinates)
		{
			var jsonCoordinates = JsonConvert.SerializeObject(coordinates);
			_fileStore.EnsureFolderExists("TRRuns");
			var path = _fileStore.PathCombine("TRRuns", runId);
			await _fileStoreAsync.WriteFileAsync(path, jsonCoordinates);
		}

		// Non-MvvmCross methods
		public void NavigateToLogin()
		{
			ShowViewModel<LoginViewModel>();
		}
	}
}

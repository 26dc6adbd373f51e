/*
 * For POST, PUT and PATCH requests whose path contains one of six table endpoints, reads the JSON
 * body, deserializes it into the matching model type and serializes it again, then swaps that JSON
 * in as the request content before the native handler sends it. With Json.NET's default settings,
 * the round trip leaves only what the model type serializes, so properties the type does not map
 * are dropped. Other requests, and other paths, pass through untouched. If the rewrite throws, the
 * exception is logged as a warning and the request is still sent.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;
using Newtonsoft.Json;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;
using Xamarin;

namespace GarveRex.Portable.Services
{
	public class ExtendedMessageHandler : NativeMessageHandler
	{
		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// HttpMethod compares by method name, so a freshly built "PATCH" instance matches
			// PATCH requests.
			if (request.Method == HttpMethod.Post || request.Method == HttpMethod.Put || request.Method == new HttpMethod("PATCH"))
			{
				try
				{
					string json = string.Empty;
					// Stays false for paths that match no table, so their content is never
					// replaced.
					bool switchDone = false;

					// A substring test, so a query string after the path still matches; none of
					// the six endpoints contains another, so the order of the checks does not
					// change which branch runs.
					if (request.RequestUri.PathAndQuery.Contains("/tables/RunDto"))
					{
						string content = await request.Content.ReadAsStringAsync();
						json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<Run>(content));
						switchDone = true;
					}
					else if (request.RequestUri.PathAndQuery.Contains("/tables/RunIntervalDto"))
					{
						string content = await request.Content.ReadAsStringAsync();
						json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<RunInterval>(content));
						switchDone = true;
					}
					else if (request.RequestUri.PathAndQuery.Contains("/tables/IntervalTrainingDto"))
					{
						string content = await request.Content.ReadAsStringAsync();
						json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<IntervalTraining>(content));
						switchDone = true;
					}
					else if (request.RequestUri.PathAndQuery.Contains("/tables/IntervalTrainingSessionIntervalDto"))
					{
						string content = await request.Content.ReadAsStringAsync();
						json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<IntervalTrainingSessionInterval>(content));
						switchDone = true;
					}
					else if (request.RequestUri.PathAndQuery.Contains("/tables/GearDto"))
					{
						string content = await request.Content.ReadAsStringAsync();
						json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<Gear>(content));
						switchDone = true;
					}
					else if (request.RequestUri.PathAndQuery.Contains("/tables/Gear2RunDto"))
					{
						string content = await request.Content.ReadAsStringAsync();
						json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<Gear2Run>(content));
						switchDone = true;
					}

					if (switchDone)
					{
						// Keeps the original media type but sets the charset to UTF-8.
						request.Content = new StringContent(json, Encoding.UTF8, request.Content.Headers.ContentType.MediaType);
					}
				}
				catch (Exception exception)
				{
					// Swallowed after logging so a rewrite failure never blocks the request
					// itself.
					Globals.FireLogExceptionEvent(exception, null, Insights.Severity.Warning);
				}
			}

			return await base.SendAsync(request, cancellationToken);
		}
	}
}

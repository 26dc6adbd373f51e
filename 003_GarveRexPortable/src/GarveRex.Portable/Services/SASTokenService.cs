/*
 * Returns a token cached in settings, and fetches a new one through the mobile client's "SASToken"
 * API when none is stored or the stored one was acquired more than 60 minutes ago. Settings hold
 * both the token and the time it was acquired. A failed fetch leaves the stored token empty, so
 * the next call tries again.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using Xamarin;

namespace GarveRex.Portable.Services
{
	public class SASTokenRequest
	{
	}

	public class SASTokenResponse
	{
		public string token;
	}

	public class SASTokenService
	{
		public static async Task<string> GetTokenAsync()
		{
#pragma warning disable XS0010 // TimeSpan
			// Example: a token acquired 61 minutes ago gives 61 > 60, so it is renewed.
			bool renew = (DateTime.Now - Globals.Settings.LastSASTokenAquiredDateSetting).TotalMinutes > 60;
#pragma warning restore XS0010 // TimeSpan
			if (string.IsNullOrEmpty(Globals.Settings.SASTokenSetting) | renew)
			{
				// Cleared first so that any failure below, including a WebException that is
				// ignored without logging, returns an empty string and not the stale token.
				Globals.Settings.SASTokenSetting = string.Empty;
				var client = Mvx.Resolve<IAzureMobileClientService>().Client;
				var request = new SASTokenRequest();

				try
				{
					SASTokenResponse response = 
						await
							client.InvokeApiAsync<SASTokenRequest, SASTokenResponse>(
								"SASToken", request);
					Globals.Settings.SASTokenSetting = response.token;
					Globals.Settings.LastSASTokenAquiredDateSetting = DateTime.Now;
				}
				catch (WebException)
				{
				}
				catch (Exception exception)
				{
					Globals.FireLogExceptionEvent(exception, null, Insights.Severity.Warning);
					Globals.Settings.SASTokenSetting = string.Empty;
				}
			}
			return Globals.Settings.SASTokenSetting;
		}
	}
}

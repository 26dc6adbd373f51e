/*
 * Passes every request unchanged to the native message handler; the override adds no behaviour of
 * its own.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;

namespace GarveRex.Portable.Services
{
	public class QueryExtensionHandler : NativeMessageHandler
	{
		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			return await base.SendAsync(request, cancellationToken);
		}
	}
}

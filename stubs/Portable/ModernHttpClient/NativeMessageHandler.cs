// Stand-in for ModernHttpClient: the platform's native HTTP handler is .NET's own.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}

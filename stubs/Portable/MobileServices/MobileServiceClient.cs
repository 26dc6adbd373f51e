// Stand-in for the Azure Mobile Apps client: HTTP to the backend through the app's handlers, sign-in, custom APIs
// and the sync tables of its offline store.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public enum MobileServiceAuthenticationProvider
    {
        /// <summary>
        /// Only Facebook; the real enum also lists Microsoft account, Google, Twitter and Azure
        /// Active Directory.
        /// </summary>
        Facebook
    }

    public class MobileServiceUser
    {
        public MobileServiceUser(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; }

        public string MobileServiceAuthenticationToken { get; set; }
    }

    public interface IMobileServiceClient
    {
        IMobileServiceSyncTable<T> GetSyncTable<T>();
        IMobileServiceTable GetTable(string tableName);
    }

    public class MobileServiceClient : IMobileServiceClient
    {
        readonly Uri _baseUri;
        readonly HttpClient _http;
        readonly MobileServiceSyncContext _syncContext;

        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            _baseUri = new Uri(mobileAppUri.TrimEnd('/') + "/");
            _http = new HttpClient(CreatePipeline(handlers));
            _syncContext = new MobileServiceSyncContext(this);
        }

        public MobileServiceUser CurrentUser { get; private set; }

        public IMobileServiceSyncContext SyncContext => _syncContext;

        public IMobileServiceSyncTable<T> GetSyncTable<T>()
        {
            return new MobileServiceSyncTable<T>(_syncContext);
        }

        public IMobileServiceSyncTable GetSyncTable(string tableName)
        {
            return new MobileServiceSyncTable(_syncContext, tableName);
        }

        public IMobileServiceTable GetTable(string tableName)
        {
            return new MobileServiceTable(this, tableName);
        }

        public async Task<MobileServiceUser> LoginAsync(MobileServiceAuthenticationProvider provider, JObject token)
        {
            var answer = await SendAsync(HttpMethod.Post, ".auth/login/" + provider.ToString().ToLowerInvariant(), token, null, CancellationToken.None);
            CurrentUser = new MobileServiceUser((string)answer["user"]["userId"])
            {
                MobileServiceAuthenticationToken = (string)answer["authenticationToken"]
            };
            return CurrentUser;
        }

        public Task LogoutAsync()
        {
            CurrentUser = null;
            return Task.FromResult(0);
        }

        public Task<U> InvokeApiAsync<T, U>(string apiName, T body)
        {
            return InvokeApiAsync<T, U>(apiName, body, CancellationToken.None);
        }

        public async Task<U> InvokeApiAsync<T, U>(string apiName, T body, CancellationToken cancellationToken)
        {
            var answer = await SendAsync(HttpMethod.Post, "api/" + apiName, MobileServiceSerializer.ToJson(body), null, cancellationToken);
            return answer == null ? default(U) : answer.ToObject<U>(MobileServiceSerializer.Serializer);
        }

        // Sends one request as Azure Mobile Apps clients do; a failure status raises the exception the app catches,
        // carrying the server's answer (the current item on 409 and 412).
        internal async Task<JToken> SendAsync(HttpMethod method, string path, JToken body, string version, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, new Uri(_baseUri, path));
            // Only this version header and, when signed in, X-ZUMO-AUTH are sent; the real client
            // also sends installation-id and client-version headers.
            request.Headers.Add("ZUMO-API-VERSION", "2.0.0");
            if (CurrentUser != null)
            {
                request.Headers.Add("X-ZUMO-AUTH", CurrentUser.MobileServiceAuthenticationToken);
            }
            if (version != null)
            {
                request.Headers.TryAddWithoutValidation("If-Match", "\"" + version + "\"");
            }
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }

            var response = await _http.SendAsync(request, cancellationToken);
            var text = await response.Content.ReadAsStringAsync();
            JToken answer;
            try
            {
                answer = MobileServiceSerializer.Parse(text);
            }
            catch (JsonException)
            {
                if (response.IsSuccessStatusCode)
                {
                    throw;
                }
                answer = null;
            }
            if (response.IsSuccessStatusCode)
            {
                return answer;
            }

            var value = answer as JObject;
            var message = (string)value?["error"] ?? (string)value?["message"]
                ?? "The request could not be completed. (" + response.ReasonPhrase + ")";
            switch (response.StatusCode)
            {
                case HttpStatusCode.Conflict:
                    throw new MobileServiceConflictException(message, request, response, value);
                case HttpStatusCode.PreconditionFailed:
                    throw new MobileServicePreconditionFailedException(message, request, response, value);
                default:
                    throw new MobileServiceInvalidOperationException(message, request, response, value);
            }
        }

        // Chains the app's handlers in the order given; a last delegating handler gets the plain HTTP handler.
        static HttpMessageHandler CreatePipeline(HttpMessageHandler[] handlers)
        {
            HttpMessageHandler pipeline = null;
            for (var i = handlers.Length - 1; i >= 0; i--)
            {
                // Any handler that is not delegating is kept as it stands, so the handlers after
                // it are dropped, and a null entry is taken as the end of the chain; the real
                // client throws ArgumentException when any handler but the last is not a
                // DelegatingHandler, or when one is null.
                var delegating = handlers[i] as DelegatingHandler;
                if (delegating != null)
                {
                    delegating.InnerHandler = pipeline ?? new HttpClientHandler();
                }
                pipeline = handlers[i];
            }
            return pipeline ?? new HttpClientHandler();
        }
    }
}

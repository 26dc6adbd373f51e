// Stand-in for the Azure Mobile Apps client's remote table: the HTTP requests on /tables/{table} that push and
// pull make (insert, update with the item's version, delete, incremental read).
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// MobileServiceTable builds paths under "tables/" plus the table name and hands the method,
    /// body and the item's version to the client's SendAsync, with no cancellation. Insert and
    /// update send the item without its system columns. Update and delete address the item by its
    /// escaped id.
    /// </summary>
    public interface IMobileServiceTable
    {
        string TableName { get; }
        Task<JToken> DeleteAsync(JObject instance);
    }

    class MobileServiceTable : IMobileServiceTable
    {
        readonly MobileServiceClient _client;

        public MobileServiceTable(MobileServiceClient client, string tableName)
        {
            _client = client;
            TableName = tableName;
        }

        public string TableName { get; }

        public async Task<JObject> InsertAsync(JObject item)
        {
            return (JObject)await Send(HttpMethod.Post, "", MobileServiceSerializer.WithoutSystemColumns(item), null);
        }

        public async Task<JObject> UpdateAsync(JObject item)
        {
            return (JObject)await Send(new HttpMethod("PATCH"), ItemPath(item), MobileServiceSerializer.WithoutSystemColumns(item), Version(item));
        }

        public Task<JToken> DeleteAsync(JObject instance)
        {
            return Send(HttpMethod.Delete, ItemPath(instance), null, Version(instance));
        }

        // One page of the items changed since the given time, deleted ones included, oldest first.
        public async Task<JArray> ReadChangesAsync(DateTimeOffset since, int skip, int top)
        {
            var filter = "(updatedAt ge datetimeoffset'" + since.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture) + "')";
            var query = "?$filter=" + Uri.EscapeDataString(filter) + "&$orderby=updatedAt&$skip=" + skip + "&$top=" + top + "&__includeDeleted=true";
            return (JArray)await Send(HttpMethod.Get, query, null, null) ?? new JArray();
        }

        Task<JToken> Send(HttpMethod method, string rest, JToken body, string version)
        {
            return _client.SendAsync(method, "tables/" + TableName + rest, body, version, CancellationToken.None);
        }

        static string ItemPath(JObject item)
        {
            return "/" + Uri.EscapeDataString(MobileServiceSerializer.GetId(item));
        }

        static string Version(JObject item)
        {
            return (string)item[MobileServiceSystemColumns.Version];
        }
    }
}

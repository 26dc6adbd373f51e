// Stand-in for the Azure Mobile Apps sync context: local writes queued as operations, push through the app's sync
// handler, incremental pull (since the last updatedAt seen per query id) and purge of the local store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncContext
    {
        bool IsInitialized { get; }
        Task InitializeAsync(IMobileServiceLocalStore store, IMobileServiceSyncHandler handler);
        Task PushAsync();
    }

    class MobileServiceSyncContext : IMobileServiceSyncContext
    {
        public const string ConfigTableName = "__config";
        const int PageSize = 50;

        readonly MobileServiceClient _client;
        IMobileServiceLocalStore _store;
        IMobileServiceSyncHandler _handler;
        OperationQueue _queue;
        readonly SemaphoreSlim _pushing = new SemaphoreSlim(1, 1);

        public MobileServiceSyncContext(MobileServiceClient client)
        {
            _client = client;
        }

        public bool IsInitialized => _store != null;

        public Task InitializeAsync(IMobileServiceLocalStore store, IMobileServiceSyncHandler handler)
        {
            store.Initialize();
            _handler = handler;
            _store = store;
            return Task.FromResult(0);
        }

        IMobileServiceLocalStore Store
        {
            get
            {
                if (_store == null)
                {
                    throw new InvalidOperationException("SyncContext is not yet initialized.");
                }
                return _store;
            }
        }

        OperationQueue Queue => _queue ?? (_queue = new OperationQueue(Store));

        public List<JObject> Read(string tableName)
        {
            return Store.Read(tableName);
        }

        // Waits while an operation is being pushed, as the real client locks the item it pushes, so that the push's
        // answer does not overwrite the write.
        public async Task Write(string tableName, MobileServiceTableOperationKind kind, JObject item)
        {
            await _pushing.WaitAsync();
            try
            {
                var id = MobileServiceSerializer.GetId(item);
                if (kind == MobileServiceTableOperationKind.Insert && Store.Lookup(tableName, id) != null)
                {
                    throw new InvalidOperationException("An item with id '" + id + "' already exists in table '" + tableName + "'.");
                }
                Queue.Enqueue(tableName, kind, item);
                if (kind == MobileServiceTableOperationKind.Delete)
                {
                    Store.Delete(tableName, id);
                }
                else
                {
                    Store.Upsert(tableName, item);
                }
            }
            finally
            {
                _pushing.Release();
            }
        }

        public Task PushAsync()
        {
            return PushAsync(null);
        }

        // Hands each queued operation (of one table, or all) to the sync handler in order; the item it returns
        // becomes the local row. A failed operation stays queued; an abort or a network error ends the push.
        async Task PushAsync(string tableName)
        {
            var status = MobileServicePushStatus.Complete;
            Exception error = null;
            foreach (var pending in Queue.Pending(tableName))
            {
                await _pushing.WaitAsync();
                var queued = Store.Lookup(OperationQueue.TableName, (string)pending["id"]);
                if (queued == null)
                {
                    _pushing.Release();
                    continue;
                }
                var table = (string)queued["tableName"];
                var kind = OperationQueue.Kind(queued);
                var operation = new MobileServiceTableOperation(kind, new MobileServiceTable(_client, table), (JObject)queued["item"]);
                try
                {
                    var result = await _handler.ExecuteTableOperationAsync(operation);
                    if (result != null && kind != MobileServiceTableOperationKind.Delete)
                    {
                        Store.Upsert(table, result);
                    }
                    Queue.Remove(queued);
                }
                catch (MobileServicePushAbortException)
                {
                    status = MobileServicePushStatus.CancelledByOperation;
                    break;
                }
                catch (HttpRequestException e)
                {
                    status = MobileServicePushStatus.CancelledByNetworkError;
                    error = e;
                    break;
                }
                catch (Exception e)
                {
                    status = MobileServicePushStatus.InternalError;
                    error = error ?? e;
                }
                finally
                {
                    _pushing.Release();
                }
            }

            var pushResult = new MobileServicePushCompletionResult(status);
            await _handler.OnPushCompleteAsync(pushResult);
            if (status != MobileServicePushStatus.Complete)
            {
                throw new MobileServicePushFailedException(pushResult, error);
            }
        }

        // Pushes the table's pending operations, then reads the items changed on the backend since the last pull
        // of this query id, page by page: deleted ones leave the local table, the others matching the query enter it.
        public async Task PullAsync<T>(MobileServiceTableQuery<T> query, string queryId)
        {
            var tableName = query.Table.TableName;
            if (Queue.Pending(tableName).Count > 0)
            {
                await PushAsync(tableName);
            }

            var tokenId = "deltaToken|" + tableName + "|" + queryId;
            var token = Store.Lookup(ConfigTableName, tokenId);
            var since = token != null ? ParseDate(token["value"]) : new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var latest = since;
            var remote = new MobileServiceTable(_client, tableName);
            for (var skip = 0; ; skip += PageSize)
            {
                var page = await remote.ReadChangesAsync(since, skip, PageSize);
                foreach (JObject item in page)
                {
                    var updatedAt = ParseDate(item[MobileServiceSerializer.UpdatedAt]);
                    if (updatedAt > latest)
                    {
                        latest = updatedAt;
                    }
                    if (Store.Lookup(OperationQueue.TableName, tableName + "|" + MobileServiceSerializer.GetId(item)) != null)
                    {
                        // a local change waiting for the next push is not overwritten, as in the real client
                        continue;
                    }
                    if ((bool?)item[MobileServiceSerializer.Deleted] == true)
                    {
                        Store.Delete(tableName, MobileServiceSerializer.GetId(item));
                    }
                    else if (query.Matches(MobileServiceSerializer.ToItem<T>(item)))
                    {
                        Store.Upsert(tableName, item);
                    }
                }
                if (page.Count < PageSize)
                {
                    break;
                }
            }
            Store.Upsert(ConfigTableName, new JObject { ["id"] = tokenId, ["value"] = latest.ToString("o", CultureInfo.InvariantCulture) });
        }

        // Drops the local rows the query selects and forgets where the query id's pulls had got to.
        public void Purge<T>(MobileServiceTableQuery<T> query, string queryId)
        {
            var tableName = query.Table.TableName;
            foreach (var item in Store.Read(tableName).Where(item => query.Matches(MobileServiceSerializer.ToItem<T>(item))))
            {
                Store.Delete(tableName, MobileServiceSerializer.GetId(item));
            }
            Store.Delete(ConfigTableName, "deltaToken|" + tableName + "|" + queryId);
        }

        public void Purge(string tableName)
        {
            foreach (var item in Store.Read(tableName))
            {
                Store.Delete(tableName, MobileServiceSerializer.GetId(item));
            }
            foreach (var token in Store.Read(ConfigTableName).Where(token => MobileServiceSerializer.GetId(token).StartsWith("deltaToken|" + tableName + "|")))
            {
                Store.Delete(ConfigTableName, MobileServiceSerializer.GetId(token));
            }
        }

        static DateTimeOffset ParseDate(JToken value)
        {
            return DateTimeOffset.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }
    }
}

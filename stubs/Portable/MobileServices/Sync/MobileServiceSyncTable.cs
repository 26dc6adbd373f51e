// Stand-in for the Azure Mobile Apps sync tables: the app's reads and writes on the local store (writes queued for
// push), and the pull and purge extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncTable
    {
        string TableName { get; }
    }

    public interface IMobileServiceSyncTable<T> : IMobileServiceSyncTable
    {
        Task InsertAsync(T instance);
        Task UpdateAsync(T instance);
        Task DeleteAsync(T instance);
        Task<List<T>> ToListAsync();
        IMobileServiceTableQuery<T> CreateQuery();
        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
        IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);
    }

    class MobileServiceSyncTable : IMobileServiceSyncTable
    {
        public MobileServiceSyncTable(MobileServiceSyncContext context, string tableName)
        {
            Context = context;
            TableName = tableName;
        }

        public MobileServiceSyncContext Context { get; }

        public string TableName { get; }
    }

    class MobileServiceSyncTable<T> : MobileServiceSyncTable, IMobileServiceSyncTable<T>
    {
        public MobileServiceSyncTable(MobileServiceSyncContext context)
            : base(context, MobileServiceSerializer.GetTableName(typeof(T)))
        {
        }

        public Task InsertAsync(T instance)
        {
            var item = MobileServiceSerializer.ToJson(instance);
            if (string.IsNullOrEmpty(MobileServiceSerializer.GetId(item)))
            {
                var id = Guid.NewGuid().ToString();
                item[MobileServiceSerializer.Id] = id;
                MobileServiceSerializer.SetId(instance, id);
            }
            return Context.Write(TableName, MobileServiceTableOperationKind.Insert, item);
        }

        public Task UpdateAsync(T instance)
        {
            return Context.Write(TableName, MobileServiceTableOperationKind.Update, MobileServiceSerializer.ToJson(instance));
        }

        public Task DeleteAsync(T instance)
        {
            return Context.Write(TableName, MobileServiceTableOperationKind.Delete, MobileServiceSerializer.ToJson(instance));
        }

        public Task<List<T>> ToListAsync()
        {
            return CreateQuery().ToListAsync();
        }

        public IMobileServiceTableQuery<T> CreateQuery()
        {
            return new MobileServiceTableQuery<T>(this, items => items);
        }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            return CreateQuery().Where(predicate);
        }

        public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
        {
            var key = keySelector.Compile();
            return new MobileServiceTableQuery<T>(this, items => items.OrderByDescending(key));
        }

        public IEnumerable<T> ReadAll()
        {
            return Context.Read(TableName).Select(MobileServiceSerializer.ToItem<T>);
        }
    }

    public static class MobileServiceSyncTableExtensions
    {
        /// <summary>
        /// A null queryId still stores and reads a delta token here, so the pull stays incremental,
        /// whereas the real client pulls every item and keeps no token when queryId is null.
        /// </summary>
        public static Task PullAsync<T, U>(this IMobileServiceSyncTable<T> table, string queryId, IMobileServiceTableQuery<U> query)
        {
            var tableQuery = (MobileServiceTableQuery<U>)query;
            return tableQuery.Table.Context.PullAsync(tableQuery, queryId);
        }

        public static Task PurgeAsync<T, U>(this IMobileServiceSyncTable<T> table, string queryId, IMobileServiceTableQuery<U> query, CancellationToken cancellationToken)
        {
            var tableQuery = (MobileServiceTableQuery<U>)query;
            // The cancellation token is ignored and rows go even while operations are pending,
            // whereas the real client throws when the table has pending operations.
            tableQuery.Table.Context.Purge(tableQuery, queryId);
            return Task.FromResult(0);
        }

        // Drops every local row of the table; on "__operations" that is the whole operation queue.
        public static Task PurgeAsync(this IMobileServiceSyncTable table, bool force)
        {
            // The force argument is ignored: rows go whether or not operations are pending, and
            // those operations stay queued, whereas the real client throws without force and drops
            // them with it.
            var syncTable = (MobileServiceSyncTable)table;
            syncTable.Context.Purge(syncTable.TableName);
            return Task.FromResult(0);
        }
    }
}

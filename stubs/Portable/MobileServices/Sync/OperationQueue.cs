// Stand-in for the Azure Mobile Apps operation queue: one pending insert, update or delete per item, in the local
// store's "__operations" table, collapsed as the real client does (insert+update = insert, insert+delete = none,
// update+delete = delete).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    /// <summary>
    /// Each pending operation is a row keyed "table|itemId", numbered one above the highest queued
    /// sequence, which is how Pending orders them. A later write to the same item folds into that
    /// row and keeps its sequence rather than adding a row.
    /// </summary>
    class OperationQueue
    {
        public const string TableName = "__operations";

        readonly IMobileServiceLocalStore _store;

        public OperationQueue(IMobileServiceLocalStore store)
        {
            _store = store;
        }

        // The queued operations of one table (of all when null), oldest first.
        public List<JObject> Pending(string tableName)
        {
            return _store.Read(TableName)
                .Where(operation => tableName == null || (string)operation["tableName"] == tableName)
                .OrderBy(operation => (long)operation["sequence"])
                .ToList();
        }

        public void Enqueue(string tableName, MobileServiceTableOperationKind kind, JObject item)
        {
            var itemId = MobileServiceSerializer.GetId(item);
            var id = tableName + "|" + itemId;
            var queued = _store.Lookup(TableName, id);
            if (queued == null)
            {
                var last = _store.Read(TableName).Select(operation => (long)operation["sequence"]).DefaultIfEmpty(0).Max();
                _store.Upsert(TableName, new JObject
                {
                    ["id"] = id,
                    ["tableName"] = tableName,
                    ["itemId"] = itemId,
                    ["kind"] = kind.ToString(),
                    ["item"] = item,
                    ["sequence"] = last + 1
                });
                return;
            }

            var before = Kind(queued);
            if (before == MobileServiceTableOperationKind.Delete || kind == MobileServiceTableOperationKind.Insert)
            {
                throw new InvalidOperationException("An " + kind.ToString().ToLowerInvariant() + " of item '" + itemId + "' in table '" + tableName
                    + "' cannot follow its pending " + before.ToString().ToLowerInvariant() + ".");
            }
            if (before == MobileServiceTableOperationKind.Insert && kind == MobileServiceTableOperationKind.Delete)
            {
                _store.Delete(TableName, id);
                return;
            }
            if (kind == MobileServiceTableOperationKind.Delete)
            {
                queued["kind"] = kind.ToString();
            }
            queued["item"] = item;
            _store.Upsert(TableName, queued);
        }

        public void Remove(JObject operation)
        {
            _store.Delete(TableName, (string)operation["id"]);
        }

        public static MobileServiceTableOperationKind Kind(JObject operation)
        {
            return (MobileServiceTableOperationKind)Enum.Parse(typeof(MobileServiceTableOperationKind), (string)operation["kind"]);
        }
    }
}

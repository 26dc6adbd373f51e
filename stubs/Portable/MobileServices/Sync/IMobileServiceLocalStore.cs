// Stand-in for the Azure Mobile Apps offline store's interface: the JSON rows, keyed by id, that the sync
// context reads and writes in each table.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceLocalStore
    {
        void Initialize();
        List<JObject> Read(string tableName);
        JObject Lookup(string tableName, string id);
        void Upsert(string tableName, JObject item);
        void Delete(string tableName, string id);
    }
}

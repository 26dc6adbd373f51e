// Stand-in for the Azure Mobile Apps table operation that a push hands to the app's sync handler: its kind, item
// and table, ExecuteAsync sending it to the backend, AbortPush stopping the push.
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public enum MobileServiceTableOperationKind
    {
        Insert,
        Update,
        Delete
    }

    public interface IMobileServiceTableOperation
    {
        MobileServiceTableOperationKind Kind { get; }
        IMobileServiceTable Table { get; }
        JObject Item { get; }
        Task<JObject> ExecuteAsync();
        void AbortPush();
    }

    class MobileServiceTableOperation : IMobileServiceTableOperation
    {
        readonly MobileServiceTable _table;

        public MobileServiceTableOperation(MobileServiceTableOperationKind kind, MobileServiceTable table, JObject item)
        {
            Kind = kind;
            _table = table;
            Item = item;
        }

        public MobileServiceTableOperationKind Kind { get; }

        public IMobileServiceTable Table => _table;

        public JObject Item { get; }

        public async Task<JObject> ExecuteAsync()
        {
            switch (Kind)
            {
                case MobileServiceTableOperationKind.Insert:
                    return await _table.InsertAsync(Item);
                case MobileServiceTableOperationKind.Update:
                    return await _table.UpdateAsync(Item);
                default:
                    return await _table.DeleteAsync(Item) as JObject;
            }
        }

        // Ends the push here: this and the following operations stay queued for the next push.
        public void AbortPush()
        {
            throw new MobileServicePushAbortException();
        }
    }
}

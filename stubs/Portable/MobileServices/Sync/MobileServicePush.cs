// Stand-in for the Azure Mobile Apps push contract: the app's sync handler, the push's outcome and the exception
// a failed push raises.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
    public interface IMobileServiceSyncHandler
    {
        Task<JObject> ExecuteTableOperationAsync(IMobileServiceTableOperation operation);
        Task OnPushCompleteAsync(MobileServicePushCompletionResult result);
    }

    /// <summary>
    /// The client library also has CancelledByToken, CancelledByAuthenticationError and
    /// CancelledByLocalStoreError.
    /// </summary>
    public enum MobileServicePushStatus
    {
        Complete,
        InternalError,
        CancelledByNetworkError,
        CancelledByOperation
    }

    public class MobileServicePushCompletionResult
    {
        public MobileServicePushCompletionResult(MobileServicePushStatus status)
        {
            Status = status;
        }

        public MobileServicePushStatus Status { get; }
    }

    public class MobileServicePushFailedException : InvalidOperationException
    {
        public MobileServicePushFailedException(MobileServicePushCompletionResult pushResult, Exception innerException)
            : base("Push operation has failed (" + pushResult.Status + ").", innerException)
        {
            PushResult = pushResult;
        }

        public MobileServicePushCompletionResult PushResult { get; }
    }

    class MobileServicePushAbortException : Exception
    {
        public MobileServicePushAbortException()
            : base("The sync handler aborted the push.")
        {
        }
    }
}

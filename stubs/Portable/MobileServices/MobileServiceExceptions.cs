// Stand-in for the Azure Mobile Apps client's exceptions for failed HTTP requests (409 conflict, 412 version mismatch).
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response, JObject value)
            : base(message)
        {
            Request = request;
            Response = response;
            Value = value;
        }

        public HttpRequestMessage Request { get; }

        public HttpResponseMessage Response { get; }

        // The item the server answered with (its current state on a conflict), else null.
        public JObject Value { get; }
    }

    public class MobileServiceConflictException : MobileServiceInvalidOperationException
    {
        public MobileServiceConflictException(string message, HttpRequestMessage request, HttpResponseMessage response, JObject value)
            : base(message, request, response, value)
        {
        }
    }

    public class MobileServicePreconditionFailedException : MobileServiceInvalidOperationException
    {
        public MobileServicePreconditionFailedException(string message, HttpRequestMessage request, HttpResponseMessage response, JObject value)
            : base(message, request, response, value)
        {
        }
    }
}

// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): the request to show a view model.
using System;
using System.Collections.Generic;

namespace MvvmCross.Core.ViewModels
{
    public class MvxRequestedBy
    {
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data;
            PresentationValues = presentationBundle?.Data;
            RequestedBy = requestedBy;
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
        public MvxRequestedBy RequestedBy { get; set; }

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
        {
            // The real one passes MvxRequestedBy.Unknown, not null.
            return new MvxViewModelRequest(viewModelType, null, null, null);
        }
    }
}

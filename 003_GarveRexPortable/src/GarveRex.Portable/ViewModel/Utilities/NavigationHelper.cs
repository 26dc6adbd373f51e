/*
 * Wraps a single key/value pair in an MvxBundle, for passing presentation data during navigation.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace GarveRex.Portable.ViewModel.Utilities
{
    public static class NavigationHelper
    {
        public static IMvxBundle CreatePresentationBundle(string key, string value)
        {
            return new MvxBundle(new Dictionary<string, string> { { key, value } });
        }
    }
}

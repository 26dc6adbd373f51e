// Stand-in for the Azure Mobile Apps client's attributes and system column names.
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataTableAttribute : Attribute
    {
        public DataTableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class CreatedAtAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class UpdatedAtAttribute : Attribute
    {
    }

    /// <summary>
    /// Only Version is named here; the client library also names the id, createdAt, updatedAt and
    /// deleted columns.
    /// </summary>
    public static class MobileServiceSystemColumns
    {
        public const string Version = "version";
    }
}

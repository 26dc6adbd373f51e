/*
 * Base type for Mobile Services data entities, holding the record id, timestamps and version every
 * table row carries.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;

namespace GarveRex.Portable.Model
{
    [Preserve(AllMembers = true)]
    public class BaseEntity
    {
        public string Id { get; set; }
        [CreatedAt]
        public DateTimeOffset CreatedAt { get; set; }
        [UpdatedAt]
        public DateTimeOffset UpdatedAt { get; set; }
        /// <summary>
        /// Serialized as the lowercase JSON property "version".
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
    }
}

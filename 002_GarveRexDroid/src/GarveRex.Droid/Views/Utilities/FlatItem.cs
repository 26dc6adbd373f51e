/*
 * Flattened list entry, marked as either a group or an item.
 */
using System;
namespace GarveRex.Droid.Views.Utilities
{
    public class FlatItem
    {
        public Boolean IsGroup;
        public Object Item;
    }
}

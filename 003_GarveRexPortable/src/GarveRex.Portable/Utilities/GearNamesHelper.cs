/*
 * Holds a gear-name string that a caller builds up, along with the positions of its separators.
 * After appending text, the caller calls SaveCommaIndex or SaveAndIndex to record where a trailing
 * ", " or "and" starts.
 */
using System.Collections.Generic;

namespace GarveRex.Portable.Utilities
{
    public class GearNamesHelper
    {
        public string GearNames { get; set; }
        public int ItemCount { get; set; }
        public int AndIndex { get; set; }
        public List<int> CommaIndices { get; set; }

        public GearNamesHelper()
        {
            CommaIndices = new List<int>();

            GearNames = string.Empty;
            ItemCount = 0;
        }

        public void SaveAndIndex()
        {
            if (GearNames.EndsWith("and"))
            {
                // Only the latest "and" is kept, because each match overwrites AndIndex. AndIndex
                // stays 0 until a match is found.
                AndIndex = GearNames.LastIndexOf("and");
            }
        }

        public void SaveCommaIndex()
        {
            if (GearNames.EndsWith(", "))
            {
                // Each trailing ", " adds a new entry. For example, "Shoes, " records 5.
                CommaIndices.Add(GearNames.LastIndexOf(", "));
            }
        }
    }
}

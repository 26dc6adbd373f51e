/*
 * Entry for a distance picker. ToString returns Description, so controls that show items by their
 * string display the label.
 */
using GarveRex.Portable.Converter;
using GarveRex.Portable.Utilities;


namespace GarveRex.Portable.Model
{
    public class SelectDistanceItem
    {
        public bool IsVisibleInSelection { get; set; }
        public int Distance { get; set; }
        public string Description { get; set; }
        public override string ToString()
        {
            return Description;
        }
    }
}

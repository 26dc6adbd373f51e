/*
 * Marks a split as a record and supplies its display text. The distance label is looked up by the
 * split's length cast to an int. The time is formatted through SecondsToHrMinSecConverter with the
 * "short" parameter and the current UI culture.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.Converter;
using System.Globalization;

namespace GarveRex.Portable.Model
{
    [DataContract]
    public class RecordSplitDecorator : SplitDecorator
    {
        [DataMember]
        public bool IsRecord { get; set; }

        public string DistanceText
        {
            // Length must be a valid index into FASTEST_DISTANCES_TEXT; a fractional length is
            // truncated, so 2.9 reads entry 2.
            get { return Globals.FASTEST_DISTANCES_TEXT[(int)(this.Length)]; }
        }

        public string TimeText
        {
            get
            {
                return (new SecondsToHrMinSecConverter()).Convert(Time, typeof(string), "short", CultureInfo.CurrentUICulture).ToString();
            }
        }

        public RecordSplitDecorator(ISplit bSplit)
            : base(bSplit)
        {
        }

    }
}

/*
 * Adds values that only make sense relative to a group: a display number, fastest and slowest
 * flags, and an above-average flag, which SplitGroup fills in. Heart rate is forwarded to the
 * wrapped split when that split is a HeartRateSplit.
 */
using System;
using System.Runtime.Serialization;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.Model
{
    [DataContract]
    public class RelativeSplitDecorator : SplitDecorator
    {
        [DataMember]
        public double Number { get; set; }
        [DataMember]
        public bool isFastest { get; set; }
        [DataMember]
        public bool isSlowest { get; set; }
        [DataMember]
        public bool IsFasterThanAverage { get; set; }

        /// <summary>
        /// Reads 0 and ignores writes when the wrapped split carries no heart rate.
        /// </summary>
        public double AverageHR
        {
            get {
                if (bSplit is HeartRateSplit)
                return (bSplit as HeartRateSplit).AverageHR;
                else return 0;
            }
            set {
                if (bSplit is HeartRateSplit)
                    (bSplit as HeartRateSplit).AverageHR =value;
            }
        }

        public RelativeSplitDecorator(ISplit bSplit):base(bSplit) {

            // An index-based split supplies its own number; any other split gets 0, which
            // SplitGroups then replaces with its one-based position.
            if (bSplit is IndexBasedSplit)
            {

                this.Number = (bSplit as IndexBasedSplit).Index;


            }else
            this.Number = 0; 
        }

    }
}

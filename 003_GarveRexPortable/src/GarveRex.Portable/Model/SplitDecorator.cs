/*
 * Abstract base for split decorators. It holds a wrapped ISplit and forwards start, length, time,
 * pace, speed and the lap flag to it, so stacked decorators all read and write the same underlying
 * split. Derived decorators add their own fields on top. The wrapped split is serialized as a data
 * member, and the known-type attributes let the serializer handle the listed runtime types.
 */
using System.Runtime.Serialization;

namespace GarveRex.Portable.Model
{
    [KnownType(typeof(RelativeSplitDecorator))]
    [KnownType(typeof(RecordSplitDecorator))]
    [KnownType(typeof(Split))]
    [DataContract]
    public abstract class SplitDecorator : ISplit
    {
        #region variables
        [DataMember]
        protected internal ISplit bSplit;
        #endregion variables

        public SplitDecorator(ISplit bSplitValue)
        {
            bSplit = bSplitValue;
        }

        /// <summary>
        /// Replacing the wrapped split redirects all forwarded members to the new one.
        /// </summary>
        public ISplit Split
        {
            get { return bSplit; }
            set { bSplit = value; }
        }
        

        public double Start
        {
            get { return bSplit.Start; }
            set { bSplit.Start = value; }
        }

        public double Length
        {
            get { return bSplit.Length; }
            set { bSplit.Length = value; }
        }

        public double Time
        {
            get { return bSplit.Time; }
            set { bSplit.Time = value; }
        }
        
        /// <summary>
        /// Read-only because the wrapped split derives pace and speed from its length and time.
        /// </summary>
        public double Pace
        {
            get { return bSplit.Pace; }
        }

        public double Speed
        {
            get { return bSplit.Speed; }
        }

        public bool IsLap
        {
            get { return bSplit.IsLap; }
            set { bSplit.IsLap = value; }
        }

    }
}

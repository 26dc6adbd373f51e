/*
 * Split whose start is derived from a one-based index times its length rather than stored. Setting
 * Index raises a Start change notification so that bound views refresh.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class IndexBasedSplit : HeartRateSplit, ISplit
    {
        private int _index;


        public override double Start
        {
            get
            {
                // Index 3 with length 1000 gives start 2000, and index 1 gives 0.
                return (_index-1) * Length;
            }
        }

        public int Index
        {
            get { return _index; }
            set {
                _index = value;
                NotifyPropertyChanged("Start");
            }
        }


        #region constructors

        public IndexBasedSplit()
        {
        }


        #endregion constructors

    }
}

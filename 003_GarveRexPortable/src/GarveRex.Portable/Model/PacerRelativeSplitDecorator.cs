using System.Linq;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// Holds pacer comparison data on top of a wrapped split.
    /// </summary>
    public class PacerRelativeSplitDecorator : RelativeSplitDecorator
    {

        public double  Offset { get; set; }

        public double Total { get; set; } // the relative difefence in time -> 0 = on pace && exact, 1 = 1min ahead, -2 = 2min behind

        
        /// <summary>
        /// These are nullable, so "no earlier attempt" can be told apart from a real zero.
        /// </summary>
        public double? TotalLastAttempt { get; set; } // data from the last attempt

        public double? TimeLastAttempt { get; set; } // data from the last attempt

        public PacerRelativeSplitDecorator(ISplit bSplit)
            : base(bSplit)
        {
        }

    }
}

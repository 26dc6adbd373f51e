/*
 * Turns a distance into a pace factor by piecewise-linear interpolation over a fixed table of
 * breakpoints. Each segment starts at its breakpoint's factor and adds its rise divided by its
 * width, times how far the distance lies past the breakpoint. Every rise is positive, so longer
 * distances get larger factors, and the factor is exactly 1.0 at 1000. PaceCalculation divides a
 * known pace by the factor at its own distance and multiplies by the factor at the target
 * distance.
 */
namespace GarveRex.Portable.Model
{
	public class McMillan
	{
        /// <summary>
        /// Each range is half-open, lower bound included and upper bound excluded, except the last,
        /// which includes 160900. Inputs below 100, above 160900, negative or NaN match no range
        /// and fall through to double.MaxValue instead of throwing.
        /// </summary>
        public static double Factor(double distance)
        {
            if (100.0 <= distance && distance < 200.0)
            {
                // For example, 3100 falls in the 3000–3200 segment below: 1.11555555555556 + 100 ×
                // 0.00215277777777789 / 200 ≈ 1.11663.
                return 0.826666666666667 + (distance - 100.0) * 0.00166666666666682 / 100.0;
            }
            else if (200.0 <= distance && distance < 400.0)
            {
                return 0.828333333333333 + (distance - 200.0) * 0.0366666666666666 / 200.0;
            }
            else if (400.0 <= distance && distance < 500.0)
            {
                return 0.865 + (distance - 400.0) * 0.0383333333333333 / 100.0;
            }
            else if (500.0 <= distance && distance < 800.0)
            {
                return 0.9033333333333333 + (distance - 500.0) * 0.0474999999999997 / 300.0;
            }
            else if (800.0 <= distance && distance < 1000.0)
            {
                return 0.950833333333333 + (distance - 800.0) * 0.0491666666666666 / 200.0;
            }
            else if (1000.0 <= distance && distance < 1500.0)
            {
                // Reference point: 1000 gives exactly 1.0, so shorter distances give factors below
                // 1 and longer ones above.
                return 1.0 + (distance - 1000.0) * 0.0444444444444445 / 500.0;
            }
            else if (1500.0 <= distance && distance < 1600.0)
            {
                return 1.04444444444444 + (distance - 1500.0) * 0.00763888888888875 / 100.0;
            }
            else if (1600.0 <= distance && distance < 1609.0)
            {
                return 1.05208333333333 + (distance - 1600.0) * 0.000330174021131446 / 9.0;
            }
            else if (1609.0 <= distance && distance < 2000.0)
            {
                return 1.05241350735446 + (distance - 1609.0) * 0.0225864926455355 / 391.0;
            }
            else if (2000.0 <= distance && distance < 2413.0)
            {
                return 1.075 + (distance - 2000.0) * 0.0218365796380715 / 413.0;
            }
            else if (2413.0 <= distance && distance < 3000.0)
            {
                return 1.09683657963807 + (distance - 2413.0) * 0.0187189759174839 / 587.0;
            }
            else if (3000.0 <= distance && distance < 3200.0)
            {
                return 1.11555555555556 + (distance - 3000.0) * 0.00215277777777789 / 200.0;
            }
            else if (3200.0 <= distance && distance < 3218.0)
            {
                return 1.11770833333333 + (distance - 3200.0) * 0.000998938263931937 / 18.0;
            }
            else if (3218.0 <= distance && distance < 4000.0)
            {
                return 1.11870727159727 + (distance - 3218.0) * 0.0329593950694012 / 782.0;
            }
            else if (4000.0 <= distance && distance < 4827.0)
            {
                return 1.15166666666667 + (distance - 4000.0) * 0.0153798080243079 / 827.0;
            }
            else if (4827.0 <= distance && distance < 5000.0)
            {
                return 1.16704647469097 + (distance - 4827.0) * 0.0089535253090256 / 173.0;
            }
            else if (5000.0 <= distance && distance < 6000.0)
            {
                // 5000 gives exactly 1.176. This is the factor for the default PaceCalculation
                // built in McMillanBaseOrDefault.
                return 1.176 + (distance - 5000.0) * 0.010111111111111 / 1000.0;
            }
            else if (6000.0 <= distance && distance < 6436.0)
            {
                return 1.18611111111111 + (distance - 6000.0) * 0.0014795248946895 / 436.0;
            }
            else if (6436.0 <= distance && distance < 8000.0)
            {
                return 1.1875906360058 + (distance - 6436.0) * 0.0236593639941995 / 1564.0;
            }
            else if (8000.0 <= distance && distance < 8045.0)
            {
                return 1.21125 + (distance - 8000.0) * 0.000682877563703999 / 45.0;
            }
            else if (8045.0 <= distance && distance < 10000.0)
            {
                return 1.211932877563704 + (distance - 8045.0) * 0.009400455769626 / 1955.0;
            }
            else if (10000.0 <= distance && distance < 12000.0)
            {
                return 1.22133333333333 + (distance - 10000.0) * 0.0161666666666667 / 2000.0;
            }
            else if (12000.0 <= distance && distance < 15000.0)
            {
                return 1.2375 + (distance - 12000.0) * 0.0240555555555555 / 3000.0;
            }
            else if (15000.0 <= distance && distance < 16091.0)
            {
                return 1.26155555555556 + (distance - 15000.0) * 0.00706251251562318 / 1091.0;
            }
            else if (16091.0 <= distance && distance < 20000.0)
            {
                return 1.26861806807118 + (distance - 16091.0) * 0.0187152652621547 / 3909.0;
            }
            else if (20000.0 <= distance && distance < 21097.0)
            {
                return 1.28733333333333 + (distance - 20000.0) * 0.00337150621731364 / 1097.0;
            }
            else if (21097.0 <= distance && distance < 24135.0)
            {
                return 1.29070483955065 + (distance - 21097.0) * 0.0147298679971741 / 3038.0;
            }
            else if (24135.0 <= distance && distance < 25000.0)
            {
                return 1.30543470754782 + (distance - 24135.0) * 0.0029652924521788 / 865.0;
            }
            else if (25000.0 <= distance && distance < 30000.0)
            {
                return 1.3084 + (distance - 25000.0) * 0.0176000000000001 / 5000.0;
            }
            else if (30000.0 <= distance && distance < 32180.0)
            {
                return 1.326 + (distance - 30000.0) * 0.00588315724052202 / 2180.0;
            }
            else if (32180.0 <= distance && distance < 40225.0)
            {
                return 1.33188315724052 + (distance - 32180.0) * 0.017112077895173 / 8045.0;
            }
            else if (40225.0 <= distance && distance < 42195.0)
            {
                return 1.3489952351357 + (distance - 40225.0) * 0.00906456657856802 / 1970.0;
            }
            else if (42195.0 <= distance && distance < 50000.0)
            {
                return 1.35805980171426 + (distance - 42195.0) * 0.0322068649524037 / 7805.0;
            }
            else if (50000.0 <= distance && distance < 80450.0)
            {
                return 1.39026666666667 + (distance - 50000.0) * 0.190052372073752 / 30450.0;
            }
            else if (80450.0 <= distance && distance < 100000.0)
            {
                return 1.58031903874042 + (distance - 80450.0) * 0.0947476279262482 / 19550.0;
            }
            else if (100000.0 <= distance && distance <= 160900.0)
            {
                // The upper end is inclusive: 160900 gives 1.67506666666667 + 0.381262316138389 ≈
                // 2.05633.
                return 1.67506666666667 + (distance - 100000.0) * 0.381262316138389 / 60900.0;
            }
            // Any caller that divides by or multiplies with this value gets an extreme pace rather
            // than an error, so distances should be kept within 100..160900.
            return double.MaxValue;
        }
	}
}

/*
 * Pairs a number of minutes trained with the date they belong to.
 */
using System;

namespace GarveRex.Portable.Model
{
	public class MinutesTrained
	{
        public double Minutes { get; set; }

        public DateTime Date { get; set; }
	}
}

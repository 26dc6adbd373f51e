/*
 * Lists the five picker purposes: run logging, stats start and end dates, and setup durations.
 */
namespace GarveRex.Droid.Views.Fragments
{
	public enum PickerType
	{
		LogRun,
		StatsStartDate,
		StatsEndDate,
		IntervalSetupDuration,
		PacerSetupDuration
	}
}

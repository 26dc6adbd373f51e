namespace GarveRex.Portable.Model.TrainingPlans
{
    /// <summary>
    /// Model object to represent weekdays
    /// </summary>
    public enum WeekDay
    {
        /// <summary>
        /// Members start at Monday with value zero, unlike System.DayOfWeek, so casting between
        /// them shifts the day.
        /// </summary>
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}

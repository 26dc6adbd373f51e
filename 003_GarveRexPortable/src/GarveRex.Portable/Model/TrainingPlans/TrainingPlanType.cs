namespace GarveRex.Portable.Model.TrainingPlans
{
    /// <summary>
    /// Enum definition for type of training plan object
    /// </summary>
    public enum TrainingPlanType
    {
        /// <summary>
        /// Train for an upcoming race.
        /// </summary>
        RaceDistance,

        /// <summary>
        /// Train to achieve a PR at a certain distance.
        /// </summary>
        PRForDistance,

        /// <summary>
        /// Train to lose weight.
        /// </summary>
        WeightLoss,

        /// <summary>
        /// Train to recover from previous health issues.
        /// </summary>
        Recovery
    }
}

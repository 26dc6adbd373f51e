namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A language of the text to speech engine
    /// </summary>
    public struct CrossLocale
    {
    }
}

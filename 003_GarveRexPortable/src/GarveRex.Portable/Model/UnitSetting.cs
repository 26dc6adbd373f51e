namespace GarveRex.Portable.Model
{
    // the values of AppSettings.UnitSetting
    public enum UnitSetting
    {
        Metric = 0,
        Imperial = 1,
    }
}

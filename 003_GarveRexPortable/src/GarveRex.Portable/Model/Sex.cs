namespace GarveRex.Portable.Model
{
    // the values of AppSettings.SexSetting
    public enum Sex
    {
        Male = 0,
        Female = 1,
    }
}

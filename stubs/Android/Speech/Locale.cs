// Stand-in for java.util.Locale as the text-to-speech engine takes it: a language and a country.
namespace Java.Util
{
    public class Locale : Lang.Object
    {
        public Locale(string language, string country = "")
        {
            Language = language;
            Country = country;
        }

        public static Locale Default { get; } = new Locale("en", "US");

        public string Language { get; }

        public string Country { get; }

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }
}

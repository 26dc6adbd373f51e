// Stand-in for Mono.Android namespaces the app imports (or aliases a type of) without calling them: one type each,
// so that the namespace exists.
namespace Android.Media
{
    public class AudioManager : Java.Lang.Object
    {
    }
}

namespace Android.Text.Method
{
    public class LinkMovementMethod : Java.Lang.Object
    {
    }
}

namespace Android.Text.Util
{
    public class Linkify : Java.Lang.Object
    {
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
    }
}

namespace Java.Util.Logging
{
    public class Logger : Lang.Object
    {
    }
}

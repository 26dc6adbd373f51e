// Stand-in for android.content.pm: the manifest enums the app's attributes and permission callbacks use.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    /// <summary>
    /// Android defines Granted = 0 and Denied = -1, but this stub has no values.
    /// </summary>
    public enum Permission
    {
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

// Stand-in for the phone itself, as the plugins and Android see it: the app's data folder, the battery,
// the permissions the user grants, and the device log (toasts, speech, notifications, intents, Insights reports).
// The device (stubs/AndroidHost) and the tests set it; the stand-ins of the plugins and of Android read it.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Device
    {
        static string _dataFolder;
        static readonly List<string> _log = new List<string>();

        // The folder the phone keeps the app's files in (settings, localsync.db, the File plugin's folders).
        public static string DataFolder
        {
            get
            {
                if (_dataFolder == null)
                {
                    DataFolder = Path.Combine(Path.GetTempPath(), "garverex-device");
                }
                return _dataFolder;
            }
            set
            {
                Directory.CreateDirectory(value);
                _dataFolder = value;
            }
        }

        public static int BatteryPercent { get; set; } = 100;

        // Permission names ("Location", "Storage", ...) the user has denied; all others are granted.
        public static HashSet<string> DeniedPermissions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static event Action<string> Logged;

        public static void Log(string kind, string text)
        {
            var line = kind + ": " + text;
            lock (_log)
            {
                _log.Add(line);
            }
            Logged?.Invoke(line);
        }

        // The log lines written since the last call.
        public static List<string> TakeLog()
        {
            lock (_log)
            {
                var lines = new List<string>(_log);
                _log.Clear();
                return lines;
            }
        }
    }
}

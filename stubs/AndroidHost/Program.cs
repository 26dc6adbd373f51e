// Stand-in for the phone that runs the app: Android's launcher, UI thread, screen and buttons, and the world around the
// phone (GPS, steps, heart-rate monitor, battery, permissions, Bluetooth, Facebook account). It starts the app's
// MainLauncher activity and plays one command a line from a script or standard input (README, "Start").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace StandIn.Droid
{
    static class Program
    {
        static TextWriter _output;

        static int Main(string[] args)
        {
            string data = null, backend = null, script = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--backend" && i + 1 < args.Length)
                {
                    backend = args[++i];
                }
                else
                {
                    script = args[i];
                }
            }
            if (data == null)
            {
                Console.Error.WriteLine("usage: AndroidHost --data <folder> [--backend <url>] [script]");
                return 2;
            }
            // Only the commands print to standard output; whatever else writes to the console goes to standard error.
            _output = Console.Out;
            Console.SetOut(Console.Error);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                MainLoop.Crash((Exception)e.ExceptionObject);
                foreach (var line in Device.TakeLog())
                {
                    _output.WriteLine("log " + line);
                }
            };
            Device.DataFolder = Path.GetFullPath(data);
            if (backend != null)
            {
                Preferences.Set("BackendUrlSetting", backend); // AppSettings.BackendUrlSettingKeyName
            }
            MainLoop.Attach();
            Act(() => AndroidDevice.Start(Assembly.Load("GarveRex.Droid")));
            using (var input = script == null ? Console.In : new StreamReader(script))
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    var hash = line.IndexOf('#');
                    line = (hash < 0 ? line : line.Substring(0, hash)).Trim();
                    if (line == "quit")
                    {
                        break;
                    }
                    if (line.Length > 0)
                    {
                        Act(() => Execute(line));
                    }
                }
            }
            return 0;
        }

        // Runs a command on the UI thread, then lets the app settle: the device's refusals print one error line, what the
        // app throws is its crash.
        static void Act(Action command)
        {
            try
            {
                command();
            }
            catch (Exception e) when (e is InvalidOperationException && e.TargetSite?.DeclaringType?.FullName?.StartsWith("StandIn.Droid.AndroidDevice") == true
                || e.TargetSite?.DeclaringType == typeof(Program))
            {
                _output.WriteLine("error: " + e.Message);
            }
            catch (Exception e)
            {
                MainLoop.Crash(e);
            }
            MainLoop.Settle();
        }

        static void Execute(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "screen":
                    _output.Write(AndroidDevice.Screen());
                    break;
                case "tap":
                    AndroidDevice.Tap(Name(words, out var item), item);
                    break;
                case "longtap":
                    AndroidDevice.LongTap(Name(words, out item), item);
                    break;
                case "type":
                    var field = words.Length > 3 && int.TryParse(words[1], out _) ? string.Join(" ", words.Take(3)) : Word(words, 0);
                    AndroidDevice.Type(field, rest.Substring(field.Length).Trim());
                    break;
                case "check":
                    AndroidDevice.Check(AllButLast(words), On(words, words.Length - 1));
                    break;
                case "slide":
                    AndroidDevice.Slide(AllButLast(words), (int)Number(words, words.Length - 1));
                    break;
                case "page":
                    AndroidDevice.Page(AllButLast(words), (int)Number(words, words.Length - 1));
                    break;
                case "menu":
                    AndroidDevice.Menu(rest);
                    break;
                case "dialog":
                    AndroidDevice.Dialog(rest);
                    break;
                case "back":
                    AndroidDevice.Back();
                    break;
                case "home":
                    AndroidDevice.Home();
                    break;
                case "resume":
                    AndroidDevice.Resume();
                    break;
                case "gps":
                    Sensors.Gps(Number(words, 0), Number(words, 1), Optional(words, 2), (float?)Optional(words, 3), (float?)Optional(words, 4), (float?)Optional(words, 5));
                    break;
                case "hr":
                    BluetoothWorld.HeartRate((int)Number(words, 0));
                    break;
                case "steps":
                    Sensors.Steps((int)Number(words, 0));
                    break;
                case "battery":
                    // Any integer is stored, with no clamp to the 0–100 range that Android's
                    // battery level stays in.
                    Device.BatteryPercent = (int)Number(words, 0);
                    break;
                case "deny":
                    Device.DeniedPermissions.Add(Word(words, 0));
                    break;
                case "grant":
                    Device.DeniedPermissions.Remove(Word(words, 0));
                    break;
                case "bluetooth":
                    BluetoothWorld.SetBluetooth(On(words, 0));
                    break;
                case "facebook":
                    FacebookAccounts.NextUser = rest.Length > 0 ? rest : null;
                    break;
                case "open":
                    AndroidDevice.Open(Path.GetFullPath(rest));
                    break;
                case "wait":
                    var milliseconds = (int)(Number(words, 0) * 1000);
                    MainLoop.Settle(milliseconds, milliseconds);
                    break;
                default:
                    throw new InvalidOperationException("unknown command '" + command + "'");
            }
        }

        // A view's name, and the item index when the last word is a number ("tap list 2", "tap Start run").
        static string Name(string[] words, out int? item)
        {
            item = null;
            if (words.Length > 1 && int.TryParse(words[words.Length - 1], out var index))
            {
                item = index;
                return AllButLast(words);
            }
            return words.Length > 0 ? string.Join(" ", words) : Word(words, 0);
        }

        // The view's name before a last argument.
        static string AllButLast(string[] words)
        {
            Word(words, 1);
            return string.Join(" ", words.SkipLast(1));
        }

        static string Word(string[] words, int index)
        {
            return index >= 0 && index < words.Length ? words[index] : throw new InvalidOperationException("missing argument");
        }

        static bool On(string[] words, int index)
        {
            var word = Word(words, index);
            return word == "on" || (word == "off" ? false : throw new InvalidOperationException("on or off, not '" + word + "'"));
        }

        static double Number(string[] words, int index)
        {
            var word = Word(words, index);
            return double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : throw new InvalidOperationException("not a number: " + word);
        }

        static double? Optional(string[] words, int index) => index < words.Length ? Number(words, index) : (double?)null;
    }
}

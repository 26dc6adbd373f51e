using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GarveRex.Tests
{
    // The app on the stand-in phone (stubs/AndroidHost), run as its own process: a data folder (a fresh one, or the one
    // of an earlier run to continue it), the backend (GARVEREX_BACKEND unless given) and a script of device commands.
    public static class DeviceRun
    {
        // What the device printed.
        public static string Run(string script, string folder = null, string backend = null, int seconds = 120)
        {
            folder ??= NewFolder();
            backend ??= Environment.GetEnvironmentVariable("GARVEREX_BACKEND");
            // BaseDirectory ends in a separator; once it is trimmed, the last folder is the target
            // framework and the one above it is the configuration.
            var binary = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var configuration = Path.GetFileName(Path.GetDirectoryName(binary));
            var root = binary;
            // Climbs to the solution folder; if none is found, GetDirectoryName gives null at the
            // root and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "GarveRex.sln")))
                root = Path.GetDirectoryName(root);
            // The host must be built in the same configuration and for the same framework as the
            // tests.
            var host = Path.Combine(root, "stubs", "AndroidHost", "bin", configuration, Path.GetFileName(binary), "AndroidHost.dll");
            var arguments = new[] { host, "--data", folder }.Concat(backend == null ? new string[0] : new[] { "--backend", backend });
            var info = new ProcessStartInfo("dotnet", arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using var device = Process.Start(info);
            // Both pipes are drained before the script is written, so a full output buffer cannot
            // block the device while it reads input.
            var output = device.StandardOutput.ReadToEndAsync();
            var errors = device.StandardError.ReadToEndAsync();
            device.StandardInput.Write(script);
            device.StandardInput.Close();
            if (!device.WaitForExit(seconds * 1000))
                device.Kill(true);
            // ExitCode can only be read once the process has exited, so this waits again after a
            // kill.
            device.WaitForExit();
            if (device.ExitCode != 0)
                throw new InvalidOperationException("the device stopped (" + device.ExitCode + "): " + output.Result + errors.Result);
            return output.Result;
        }

        // The first lines of a script: a new user of that name signs in and leaves the details for later, in metric units
        // if asked.
        public static string SignIn(string name, bool metric = false)
        {
            // There is no trailing newline, so the caller's next command must start on a new line.
            return "facebook " + name + " " + Guid.NewGuid().ToString("N") + "\ntap login_button\ndialog LATER" + (metric ? "\nmenu settings\ntap UnitSetting\ndialog metric\nback" : "");
        }

        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "garverex-device", Guid.NewGuid().ToString("N"));

        // The screen prints in the output, each from its "activity" (or "no activity") line to the next.
        public static string[] Screens(string output)
        {
            var screens = new List<string>();
            foreach (var line in output.Split('\n'))
            {
                // Output before the first activity line belongs to no screen and is dropped.
                if (line.StartsWith("activity ") || line.StartsWith("no activity"))
                    screens.Add("");
                if (screens.Count > 0)
                    screens[screens.Count - 1] += line + "\n";
            }
            return screens.ToArray();
        }

        // The line of the view with that id in a screen print, or null.
        public static string View(string screen, string id)
        {
            return screen.Split('\n').FirstOrDefault(line => line.TrimStart().StartsWith(id + " "));
        }
    }
}

// Stand-in for the device's hardware state (Android has no such class): the settings that a person
// gives the device (camera and gallery picture files, GPS position, network, refused permissions,
// the folder where the device keeps the app's data) and the lines that the device prints for
// what the app hands to its hardware (calls, e-mail, browser, share sheets, launched files, ...).
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.StandIn
{
    public static class DeviceState
    {
        static readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> printed = new List<string>();

        /// <summary>Raised for every line the device prints.</summary>
        public static event Action<string> Printing;

        /// <summary>
        /// A device setting: the value set with Set, else the environment variable DEVICE_&lt;KEY&gt;
        /// (camera, gallery, gps "lat,lon", offline "1", deny "camera,photos,storage,location,notifications",
        /// datadir, qr = the text the QR scanner reads).
        /// </summary>
        public static string Get(string key)
        {
            lock (settings)
                if (settings.TryGetValue(key, out var value))
                    return value;
            var env = Environment.GetEnvironmentVariable("DEVICE_" + key.ToUpperInvariant());
            return string.IsNullOrEmpty(env) ? null : env;
        }

        public static void Set(string key, string value)
        {
            lock (settings)
            {
                if (value == null) settings.Remove(key);
                else settings[key] = value;
            }
        }

        public static void Reset()
        {
            lock (settings) settings.Clear();
            lock (printed) printed.Clear();
        }

        public static bool IsOffline => Get("offline") == "1";

        /// <summary>True unless the "deny" setting names this permission.</summary>
        public static bool Grants(string permission)
        {
            var deny = Get("deny");
            if (deny == null) return true;
            foreach (var p in deny.Split(','))
                if (string.Equals(p.Trim(), permission, StringComparison.OrdinalIgnoreCase))
                    return false;
            return true;
        }

        /// <summary>The folder where the device keeps the app's data (preferences, files).</summary>
        public static string DataDirectory
        {
            get
            {
                var dir = Get("datadir") ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zendara-device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Prints "[device] line" and keeps it where a test can read it.</summary>
        public static void Print(string line)
        {
            lock (printed) printed.Add(line);
            Console.WriteLine("[device] " + line);
            Printing?.Invoke(line);
        }

        public static IReadOnlyList<string> Printed
        {
            get { lock (printed) return printed.ToArray(); }
        }
    }
}

// Stand-in for Xamarin.Essentials FileSystem and Preferences: the app's files are kept under the setting DALLATO_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Stores Preferences as one JSON file of string pairs, rewritten whole under a lock on every
    /// Set.
    /// </summary>
    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Environment.GetEnvironmentVariable("DALLATO_DATA") is { Length: > 0 } d ? d : Path.Combine(Path.GetTempPath(), "DallaTo")).FullName;
    }

    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        public static void Set(string key, string value)
        {
            lock (gate)
            {
                Dictionary<string, string> all = Load();
                all[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }
        }
    }
}

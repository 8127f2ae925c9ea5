// Stand-in for BepInEx 5's configuration (BepInEx.Configuration): a .cfg file of sections and "key = value"
// lines. What the file holds when it is opened overrides each bound default, and every Bind writes it anew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Value has no setter in this stub, unlike BepInEx, whose ConfigEntry.Value can be set.
        /// </summary>
        public T Value { get; }
    }

    public class ConfigFile
    {
        private readonly string configFilePath;
        private readonly Dictionary<string, string> valuesRead = new Dictionary<string, string>();
        private readonly List<(string Section, string Key, string Description, object Value)> entries =
            new List<(string, string, string, object)>();

        /// <summary>
        /// saveOnInit is ignored here, so the file is written only by Bind; BepInEx writes a new
        /// file at once when it is true and no file exists.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            configFilePath = configPath;
            if (File.Exists(configFilePath))
            {
                var section = String.Empty;
                foreach (var line in File.ReadLines(configFilePath).Select(l => l.Trim()))
                {
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (!line.StartsWith("#") && line.Contains("="))
                    {
                        var split = line.IndexOf('=');
                        valuesRead[section + "/" + line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var value = valuesRead.TryGetValue(section + "/" + key, out var text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            entries.Add((section, key, description, value));
            Save();
            return new ConfigEntry<T>(value);
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(configFilePath));
            using (var writer = new StreamWriter(configFilePath))
            {
                foreach (var section in entries.GroupBy(e => e.Section))
                {
                    writer.WriteLine($"[{section.Key}]");
                    writer.WriteLine();
                    foreach (var entry in section)
                    {
                        writer.WriteLine($"## {entry.Description}");
                        writer.WriteLine($"{entry.Key} = " + (entry.Value is bool flag
                            ? (flag ? "true" : "false")
                            : Convert.ToString(entry.Value, CultureInfo.InvariantCulture)));
                        writer.WriteLine();
                    }
                }
            }
        }
    }
}

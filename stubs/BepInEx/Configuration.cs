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

        public T Value { get; set; }
    }

    public class ConfigFile
    {
        private readonly string configFilePath;
        private readonly Dictionary<string, string> valuesRead = new Dictionary<string, string>();
        private readonly List<(string Section, string Key, string Description, Func<object> Value)> entries =
            new List<(string, string, string, Func<object>)>();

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
            var entry = new ConfigEntry<T>(value);
            entries.Add((section, key, description, () => entry.Value));
            Save();
            return entry;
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
                        var value = entry.Value();
                        writer.WriteLine($"{entry.Key} = " +
                            (value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture)));
                        writer.WriteLine();
                    }
                }
            }
        }
    }
}

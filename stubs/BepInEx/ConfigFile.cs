// Stand-in for BepInEx's configuration: a BepInEx-style config file ([Section], Key = value, the
// description as comments), bound entries, their descriptions and acceptable value ranges.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        // Values read from the file, in file order: section, key, value.
        readonly List<string[]> loaded = new List<string[]>();

        public ConfigFile(string path, bool saveOnInit)
        {
            ConfigFilePath = path;
            if (File.Exists(path))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (eq < 0) continue;
                    loaded.Add(new[] { section, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim() });
                }
            }
            else if (saveOnInit)
            {
                Save();
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            // Section and key are not checked in this stub, unlike BepInEx, which throws
            // ArgumentException when either contains characters such as '=', '[', ']' or a
            // newline.
            var bound = entries.FirstOrDefault(e => e.Section == section && e.Key == key);
            if (bound != null) return (ConfigEntry<T>)bound;
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            var fromFile = loaded.LastOrDefault(l => l[0] == section && l[1] == key);
            if (fromFile != null) entry.Load(fromFile[2]);
            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            var text = new StringBuilder();
            foreach (string section in entries.Select(e => e.Section).Concat(loaded.Select(l => l[0])).Distinct())
            {
                text.Append('[').Append(section).Append("]\n\n");
                foreach (var entry in entries.Where(e => e.Section == section))
                {
                    if (!string.IsNullOrEmpty(entry.Description.Description))
                        foreach (string line in entry.Description.Description.Split('\n'))
                            text.Append("## ").Append(line.TrimEnd('\r')).Append('\n');
                    text.Append("# Setting type: ").Append(entry.SettingType.Name).Append('\n');
                    text.Append("# Default value: ").Append(entry.DefaultText).Append('\n');
                    if (entry.Description.AcceptableValues != null)
                        text.Append(entry.Description.AcceptableValues.ToDescriptionString()).Append('\n');
                    text.Append(entry.Key).Append(" = ").Append(entry.ValueText).Append("\n\n");
                }
                // Values from the file that nothing bound are kept.
                foreach (var l in loaded.Where(l => l[0] == section && !entries.Any(e => e.Section == section && e.Key == l[1])))
                    text.Append(l[1]).Append(" = ").Append(l[2]).Append("\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }

    public abstract class ConfigEntryBase
    {
        internal readonly ConfigFile File;
        internal readonly string Section;
        internal readonly string Key;

        internal ConfigEntryBase(ConfigFile file, string section, string key, ConfigDescription description)
        {
            File = file;
            Section = section;
            Key = key;
            Description = description ?? new ConfigDescription(null);
        }

        public ConfigDescription Description { get; }

        internal abstract Type SettingType { get; }
        internal abstract string DefaultText { get; }
        internal abstract string ValueText { get; }
        internal abstract void Load(string text);

        internal static string Format(object value)
        {
            if (value is bool flag) return flag ? "true" : "false";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description)
            : base(file, section, key, description)
        {
            DefaultValue = defaultValue;
            value = Clamp(defaultValue);
        }

        public T DefaultValue { get; }

        /// <summary>Setting clamps the value to the acceptable range and saves the file.</summary>
        public T Value
        {
            get { return value; }
            // In this stub every set saves the file and raises no SettingChanged event. BepInEx
            // instead returns early when the clamped value equals the current one, and otherwise
            // raises SettingChanged and saves only when SaveOnConfigSet is on.
            set { this.value = Clamp(value); File.Save(); }
        }

        internal override Type SettingType => typeof(T);
        internal override string DefaultText => Format(DefaultValue);
        internal override string ValueText => Format(value);

        // An unparsable value keeps the default.
        internal override void Load(string text)
        {
            try
            {
                value = Clamp((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
            }
            catch (Exception) { }
        }

        T Clamp(T v) => Description.AcceptableValues == null ? v : (T)Description.AcceptableValues.Clamp(v);
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
            // A minimum that is not below the maximum is accepted in this stub, unlike BepInEx,
            // which throws ArgumentException for it.
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override string ToDescriptionString() =>
            "# Acceptable value range: From " + ConfigEntryBase.Format(MinValue) + " to " + ConfigEntryBase.Format(MaxValue);
    }
}

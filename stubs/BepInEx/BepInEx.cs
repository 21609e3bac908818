/*
 * Stand-in for the host's plug-in loader: the plug-in base class with its logger and in-memory
 * config, the plug-in attributes, the loaded plug-in list, settings and logging.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The GUID is dropped here, while BepInEx's attribute keeps it as a GUID property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
            this.Version = new System.Version(Version);
        }

        public string Name { get; }
        public System.Version Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; set; }
    }

    /// <summary>The plug-in's logger and config exist before its Awake runs, as the loader makes them.</summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin meta = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(meta != null ? meta.Name : GetType().Name);
            // Unlike BepInEx, whose ConfigFile is backed by a .cfg file on disk, this one has no
            // file and starts empty on every run.
            Config = new ConfigFile();
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { Error = 2, Warning = 4, Info = 16 }

    /// <summary>Writes each line to standard output with its level.</summary>
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void Log(LogLevel level, object data)
        {
            // BepInEx hands log events to its registered listeners; this stub prints straight to
            // the console.
            System.Console.WriteLine("[" + level + " :" + SourceName + "] " + data);
        }

        public void LogInfo(object data) => Log(LogLevel.Info, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
    }
}

namespace BepInEx.Configuration
{
    /// <summary>Settings kept in memory for the life of the process.</summary>
    public class ConfigFile
    {
        private readonly Dictionary<string, ConfigEntryBase> _entries = new Dictionary<string, ConfigEntryBase>();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            string path = section + "." + key;
            if (_entries.TryGetValue(path, out ConfigEntryBase existing)) return (ConfigEntry<T>)existing;
            var entry = new ConfigEntry<T>(defaultValue, configDescription);
            _entries[path] = entry;
            return entry;
        }

        public ICollection<ConfigEntryBase> Values => _entries.Values;
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigDescription description)
        {
            Description = description ?? new ConfigDescription(string.Empty);
        }

        public ConfigDescription Description { get; }
        public abstract object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        private readonly T _default;

        internal ConfigEntry(T defaultValue, ConfigDescription description) : base(description)
        {
            _default = defaultValue;
            _value = Clamp(defaultValue);
        }

        public override object DefaultValue => _default;

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        public event EventHandler SettingChanged;

        /// <summary>Clamped to the acceptable range; SettingChanged is raised only on a real change.</summary>
        public T Value
        {
            get => _value;
            set
            {
                T clamped = Clamp(value);
                if (EqualityComparer<T>.Default.Equals(clamped, _value)) return;
                _value = clamped;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private T Clamp(T value)
        {
            return Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            // The description text and tags are discarded, while BepInEx keeps them as Description
            // and Tags.
            AcceptableValues = acceptableValues;
        }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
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
    }
}

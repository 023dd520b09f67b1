// Stand-in for BepInEx (served by no registry here): the plugin attribute and base class, and a small
// working replacement for its config entries, kept in memory.
using System;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    /// <summary>Marks the class that BepInEx puts on a GameObject.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new ConfigFile();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        /// <summary>
        /// Always the default here; BepInEx loads saved values from its config file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
            => new ConfigEntry<T>(defaultValue);
    }

    public class ConfigEntry<T>
    {
        private T _typedValue;

        public ConfigEntry(T value)
        {
            _typedValue = value;
        }

        /// <summary>Raised when Value is set to another value.</summary>
        public event EventHandler SettingChanged;

        public T Value
        {
            get => _typedValue;
            set
            {
                if (Equals(_typedValue, value)) return;
                _typedValue = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

using System;
using System.Reflection;
using HarmonyLib;
using BepInEx.Configuration;
using UnityEngine;

namespace Velralin.Shared
{
    /// <summary>Wiring helpers shared by the BepInEx plugins.</summary>
    internal static class ModUtil
    {
        /// <summary>PatchAll, but a class whose patch throws is skipped (logged) rather than
        /// killing every patch not yet applied.</summary>
        public static void PatchAllIsolated(Harmony harmony, Assembly assembly, Action<string> logError)
        {
            foreach (var type in assembly.GetTypes())
            {
                // Skip classes that carry no Harmony patch.
                if (type.GetCustomAttributes(typeof(HarmonyPatch), inherit: true).Length == 0)
                    continue;
                // Each class gets its own try, so one failing class leaves the others applied.
                try
                {
                    // The class processor also honours each class's Prepare and TargetMethod.
                    harmony.CreateClassProcessor(type).Patch();
                }
                catch (Exception e)
                {
                    logError($"Failed to apply Harmony patch class '{type.Name}' - that patch is disabled, everything else still loads: {e.Message}");
                }
            }
        }

        /// <summary>Snaps a float config entry to a multiple of step whenever it changes; call once per entry.</summary>
        public static void SnapOnChange(ConfigEntry<float> entry, float step)
        {
            // Writing entry.Value raises SettingChanged again; the approximate check makes that
            // second pass a no-op.
            entry.SettingChanged += (sender, args) =>
            {
                // Example: step 0.5 and value 1.3 give round(2.6) = 3, so 1.5. Step must be
                // non-zero.
                float value = Mathf.Round(entry.Value / step) * step;
                // Compare with a tolerance rather than applying snap blindly
                if (!Mathf.Approximately(value, entry.Value)) entry.Value = value;
            };
        }
    }
}

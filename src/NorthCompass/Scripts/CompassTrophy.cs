/*
 * Harmony patches that make the compass item, recognized through CompassStandHelper.IsCompass or
 * its prefab name, behave as an ordinary item rather than a trophy. It is kept out of AddTrophy
 * and out of the GetTrophies list, is always placed top-first, and shows only its localized
 * description as a tooltip. The crafting recipe is refreshed when the local player spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace NorthCompassMod
{
    /// <summary>
    /// Refreshes the compass crafting recipe when the local player spawns.
    /// </summary>
    [HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
    public static class Player_OnSpawned_RefreshRecipePatch
    {
        [HarmonyPostfix]
        private static void Postfix(Player __instance)
        {
            // Other Player instances pass through this postfix too, so only the local player's
            // spawn refreshes the recipe.
            if (__instance != Player.m_localPlayer) return;
            NorthCompassPlugin.RefreshRecipe();
        }
    }

    [HarmonyPatch(typeof(Player), nameof(Player.AddTrophy))]
    public static class Player_AddTrophy_CompassPatch
    {
        /// <summary>
        /// Returning false skips the original AddTrophy for the compass, so it never enters the
        /// trophy set, while every other item runs it as usual.
        /// </summary>
        [HarmonyPrefix]
        private static bool Prefix(ItemDrop.ItemData item)
            => !CompassStandHelper.IsCompass(item);
    }

    [HarmonyPatch(typeof(Player), nameof(Player.GetTrophies))]
    public static class Player_GetTrophies_CompassPatch
    {
        [HarmonyPostfix]
        private static void Postfix(List<string> __result)
        {
            // Edits the returned list in place; Remove deletes the first matching name and does
            // nothing when the name is absent.
            __result?.Remove(NorthCompassPlugin.PrefabName);
        }
    }

    /// <summary>The compass always goes top-first into the inventory grid.</summary>
    [HarmonyPatch(typeof(Inventory), "TopFirst")]
    public static class Inventory_TopFirst_CompassPatch
    {
        [HarmonyPostfix]
        private static void Postfix(ItemDrop.ItemData item, ref bool __result)
        {
            if (CompassStandHelper.IsCompass(item)) __result = true;
        }
    }

    /// <summary>
    /// The compass tooltip shows just its localized description. Targets the static
    /// ItemData.GetTooltip overload whose first parameter is the item; skipped when absent.
    /// </summary>
    [HarmonyPatch]
    public static class ItemData_GetTooltip_CompassPatch
    {
        /// <summary>
        /// Picks the first declared static GetTooltip that takes an ItemData first and returns
        /// string, or null when there is none.
        /// </summary>
        private static MethodBase Target()
            => AccessTools.GetDeclaredMethods(typeof(ItemDrop.ItemData)).FirstOrDefault(m =>
                m.Name == "GetTooltip"
                && m.IsStatic
                && m.GetParameters().Length > 0
                && m.GetParameters()[0].ParameterType == typeof(ItemDrop.ItemData)
                && m.ReturnType == typeof(string));

        /// <summary>
        /// A false result makes Harmony skip this whole patch class instead of failing to find a
        /// target.
        /// </summary>
        private static bool Prepare() => Target() != null;

        private static MethodBase TargetMethod() => Target();

        [HarmonyPostfix]
        private static void Postfix(object[] __args, ref string __result)
        {
            try
            {
                // The item is read positionally from __args, so the postfix does not depend on the
                // chosen overload's parameter names.
                ItemDrop.ItemData item = __args != null && __args.Length > 0 ? __args[0] as ItemDrop.ItemData : null;
                if (!CompassStandHelper.IsCompass(item)) return;
                __result = Localization.instance.Localize(item.m_shared.m_description);
            }
            catch (Exception e)
            {
                // Localize throws before the assignment, so a failure leaves the original tooltip
                // in __result.
                Jotunn.Logger.LogWarning($"Compass tooltip failed: {e.Message}");
            }
        }
    }
}

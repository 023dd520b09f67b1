/*
 * Adds the compass to Haldor's trade list through a postfix on Trader.GetAvailableItems. The
 * postfix appends one cached TradeItem when SoldByHaldor is on, and RefreshOpenStore re-runs
 * StoreGui's non-public FillList so an already open store is rebuilt. Haldor is recognized by
 * comparing a trader's m_name with HaldorNameToken.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace NorthCompassMod
{
    /// <summary>
    /// Puts the compass in Haldor's own hands: a row on his vanilla StoreGui, added by a
    /// Harmony postfix on Trader.GetAvailableItems.
    /// </summary>
    internal static class HaldorStock
    {
        /// <summary>
        /// Compared with Trader.m_name both in the postfix and in RefreshOpenStore to single out
        /// Haldor.
        /// </summary>
        public const string HaldorNameToken = "$npc_haldor";
        /// <summary>
        /// Typed accessor for StoreGui's non-public m_trader field, which holds the trader whose
        /// store is shown.
        /// </summary>
        private static readonly AccessTools.FieldRef<StoreGui, Trader> TraderOf =
            AccessTools.FieldRefAccess<StoreGui, Trader>("m_trader");
        private static readonly MethodInfo FillList = AccessTools.Method(typeof(StoreGui), "FillList"); // non-public

        /// <summary>One cached listing, reused on every query.</summary>
        private static Trader.TradeItem s_entry;

        public static Trader.TradeItem Entry(ItemDrop compassDrop)
        {
            if (s_entry == null)
            {
                // Built once with neutral defaults; every caller then gets the same instance, so
                // every list the postfix extends holds this one object.
                s_entry = new Trader.TradeItem
                {
                    m_stack               = 1,
                    m_requiredGlobalKey   = string.Empty,
                    m_name                = string.Empty,
                    m_tooltip             = string.Empty,
                    m_buyKey              = string.Empty,
                    m_incrementKey        = string.Empty,
                    m_incrementAmount     = 1,
                    m_buyPlayerEffects    = new EffectList()
                };
            }
            // Prefab and price are reapplied on each call, so a changed CompassPrice shows the
            // next time a list is built.
            s_entry.m_prefab = compassDrop;
            s_entry.m_price  = NorthCompassPlugin.CompassPrice.Value;
            return s_entry;
        }

        /// <summary>Rebuilds an open Haldor listing.
        /// Guarded by identity — only Haldor's own open store is touched.</summary>
        public static void RefreshOpenStore()
        {
            try
            {
                StoreGui gui = StoreGui.instance;
                // AccessTools.Method yields null when the method isn't found, and the refresh is
                // then skipped.
                if (gui == null || !StoreGui.IsVisible() || FillList == null) return;
                Trader trader = TraderOf(gui);
                if (trader == null || trader.m_name != HaldorNameToken) return;
                // Invoked with no arguments to rebuild the visible rows.
                FillList.Invoke(gui, null);
            }
            catch (Exception e)
            {
                Jotunn.Logger.LogWarning($"Couldn't refresh Haldor's open store: {e.Message}");
            }
        }
    }

    [HarmonyPatch(typeof(Trader), nameof(Trader.GetAvailableItems))]
    public static class Trader_GetAvailableItems_HaldorCompassPatch
    {
        [HarmonyPostfix]
        private static void Postfix(Trader __instance, List<Trader.TradeItem> __result)
        {
            // Leaves every trader other than Haldor untouched.
            if (__result == null || __instance == null || __instance.m_name != HaldorStock.HaldorNameToken) return;
            if (!NorthCompassPlugin.SoldByHaldor.Value || ObjectDB.instance == null) return;
            GameObject prefab = ObjectDB.instance.GetItemPrefab(NorthCompassPlugin.PrefabName);
            var compassDrop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            // With no ObjectDB, no prefab or no ItemDrop on it, the list stays unchanged.
            if (compassDrop == null) return;
            // Already listed.
            if (__result.Exists(e => e != null && e.m_prefab == compassDrop)) return;
            // Because Entry returns a shared instance, the Exists check above is what keeps a list
            // from gaining a second compass row.
            __result.Add(HaldorStock.Entry(compassDrop));
        }
    }
}

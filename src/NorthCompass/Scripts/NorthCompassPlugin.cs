/*
 * Adds a craftable North Compass item to the game. Awake binds four config entries, hooks the two
 * Haldor settings to HaldorStock.RefreshOpenStore, and hands this assembly's Harmony patching to
 * ModUtil.PatchAllIsolated under ModGUID. The ObjectDB_Awake_CompassPatch postfix calls
 * AddCompassItem on each ObjectDB as it wakes. That method clones the deer trophy into the compass
 * prefab and appends it to that database's item list. RefreshRecipe then works on
 * ObjectDB.instance: it needs the compass prefab already registered, builds a one-compass recipe
 * from RecipeItems, and swaps out any earlier recipe of the same name.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using Velralin.Shared;

namespace NorthCompassMod
{
    /// <summary>What a read of the compass tells.</summary>
    public enum CompassMode
    {
        /// <summary>
        /// The default of the Mode setting.
        /// </summary>
        TrueNorth,
        Heading
    }

    /// <summary>
    /// Binds the config, applies the patches, and builds the compass item and its recipe.
    /// </summary>
    [BepInPlugin(ModGUID, "North Compass", "1.0.0")]
    public class NorthCompassPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Serves as both the plugin GUID and the Harmony instance id in Awake.
        /// </summary>
        public const string ModGUID = "velralin.NorthCompass";
        /// <summary>
        /// The clone is renamed to this, and it is the key GetItemPrefab uses to find the compass;
        /// the recipe is named "Recipe_" plus this, which gives Recipe_NorthCompassMod_Compass.
        /// </summary>
        public const string PrefabName = "NorthCompassMod_Compass";
        /// <summary>The vanilla trophy the compass is built on, so that it hangs on item stands.</summary>
        private const string BaseTrophy = "TrophyDeer";
        /// <summary>
        /// Each pair becomes one Piece.Requirement in RefreshRecipe, so the recipe asks for 1
        /// Bronze and 2 FineWood; every name must be an item prefab in ObjectDB or no recipe is
        /// added.
        /// </summary>
        private static readonly (string item, int amount)[] RecipeItems = { ("Bronze", 1), ("FineWood", 2) };

        /// <summary>
        /// Static so that code outside the plugin instance can read the settings; all four stay
        /// null until Awake has run.
        /// </summary>
        public static ConfigEntry<CompassMode> Mode;
        public static ConfigEntry<float> HeadingReadSeconds;
        public static ConfigEntry<int> CompassPrice;
        public static ConfigEntry<bool> SoldByHaldor;

        private void Awake()
        {
            Mode = Config.Bind("Compass", "Mode", CompassMode.TrueNorth, "TrueNorth turns you north; Heading names where you face.");
            HeadingReadSeconds = Config.Bind("Compass", "HeadingReadSeconds", 2f, "Seconds to hold still for a Heading read.");
            CompassPrice = Config.Bind("Haldor", "CompassPrice", 120, "Haldor's price for the compass.");
            SoldByHaldor = Config.Bind("Haldor", "SoldByHaldor", true, "Whether Haldor sells the compass.");
            // HeadingReadSeconds is snapped to steps of 0.5 when it changes; HaldorTests expect
            // 2.3 to become 2.5.
            ModUtil.SnapOnChange(HeadingReadSeconds, 0.5f);
            // HaldorTests expect a change to either Haldor setting to rebuild the rows of an open
            // Haldor store and to leave other stores as they were.
            CompassPrice.SettingChanged += (sender, args) => HaldorStock.RefreshOpenStore();
            SoldByHaldor.SettingChanged += (sender, args) => HaldorStock.RefreshOpenStore();
            ModUtil.PatchAllIsolated(new Harmony(ModGUID), typeof(NorthCompassPlugin).Assembly, Jotunn.Logger.LogError);
        }

        /// <summary>Clones the base trophy into the compass and registers it.</summary>
        internal static void AddCompassItem(ObjectDB db)
        {
            // Looks in the ObjectDB being woken rather than ObjectDB.instance, so the method works
            // on whichever database the postfix passes in.
            GameObject trophy = db.GetItemPrefab(BaseTrophy);
            if (trophy == null)
            {
                Jotunn.Logger.LogWarning($"No {BaseTrophy} in ObjectDB: the compass item is not added");
                return;
            }
            // Instantiate gives the copy a (Clone) suffix and copies its serialized item data, so
            // the renames below change only the compass and the deer trophy keeps
            // $item_trophydeer.
            GameObject prefab = Instantiate(trophy);
            prefab.name = PrefabName;
            ItemDrop.ItemData.SharedData shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            shared.m_name = "$item_northcompass";
            shared.m_description = "$item_northcompass_description";
            // The keys are the tokens set above without their leading $.
            Localization.instance.AddWord("item_northcompass", "North Compass");
            Localization.instance.AddWord("item_northcompass_description", "Its needle finds north.");
            TrophyItem.HideBaseVisuals(prefab);
            Transform attach = TrophyItem.FindAttach(prefab);
            // Blank placeholder where the compass art goes.
            if (attach != null) new GameObject("NorthCompassMod_Art").transform.SetParent(attach);
            TrophyItem.ShowWholeAttachOnStands(attach);
            // The clone is only appended to m_items; RefreshRecipe and other callers find it by
            // name through GetItemPrefab.
            db.m_items.Add(prefab);
        }

        /// <summary>Puts the compass recipe into the live ObjectDB, replacing one already there.</summary>
        public static void RefreshRecipe()
        {
            // With no live ObjectDB, or no compass prefab in it yet, the method returns without
            // doing anything, so it only has an effect after AddCompassItem has run.
            ObjectDB db = ObjectDB.instance;
            GameObject prefab = db != null ? db.GetItemPrefab(PrefabName) : null;
            if (prefab == null) return;
            var resources = new List<Piece.Requirement>();
            foreach ((string item, int amount) in RecipeItems)
            {
                GameObject resource = db.GetItemPrefab(item);
                if (resource == null)
                {
                    Jotunn.Logger.LogWarning($"No {item} in ObjectDB: the compass recipe is not added");
                    // A missing material stops the whole recipe rather than adding one with fewer
                    // requirements, and any earlier compass recipe stays in place.
                    return;
                }
                resources.Add(new Piece.Requirement { m_resItem = resource.GetComponent<ItemDrop>(), m_amount = amount });
            }
            var recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = "Recipe_" + PrefabName;
            recipe.m_item = prefab.GetComponent<ItemDrop>();
            recipe.m_amount = 1;
            recipe.m_resources = resources.ToArray();
            // Removing by name before adding means repeated calls leave exactly one recipe of this
            // name; the null check skips empty entries in the list.
            db.m_recipes.RemoveAll(r => r != null && r.name == recipe.name);
            db.m_recipes.Add(recipe);
        }
    }

    /// <summary>The compass joins each ObjectDB as it wakes.</summary>
    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    public static class ObjectDB_Awake_CompassPatch
    {
        /// <summary>
        /// As a postfix it runs after ObjectDB.Awake on every ObjectDB that wakes, so each database
        /// gets its own compass clone.
        /// </summary>
        [HarmonyPostfix]
        private static void Postfix(ObjectDB __instance) => NorthCompassPlugin.AddCompassItem(__instance);
    }
}

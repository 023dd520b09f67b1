/*
 * Tests that loading the plugin patches exactly ten game methods and builds the compass item and
 * its recipe. The isolation test patches this test assembly itself. The two patch classes at the
 * end are its inputs: one aims at a method `Player` lacks, and one rewrites `Answer`. The last
 * test calls `OnSpawned` again to restore the recipe list it cleared.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Velralin.Shared;
using Xunit;

namespace NorthCompassMod.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadingAppliesEveryPatchClass()
        {
            Assert.NotNull(Game.Player);
            // The patch list is sorted by "Type.Method" name, so the expected array can be written
            // alphabetically rather than in patch order.
            IEnumerable<string> patched = new Harmony(NorthCompassPlugin.ModGUID).GetPatchedMethods()
                .Select(m => m.DeclaringType.Name + "." + m.Name).OrderBy(n => n);
            Assert.Equal(new[]
            {
                "Humanoid.UseItem", "Inventory.TopFirst", "ItemData.GetTooltip", "ItemStand.CanAttach", "MessageHud.QueueUnlockMsg",
                "ObjectDB.Awake", "Player.AddTrophy", "Player.GetTrophies", "Player.OnSpawned", "Trader.GetAvailableItems"
            }, patched);
        }

        [Fact]
        public void APatchClassThatThrowsIsLoggedAndTheRestApply()
        {
            var errors = new List<string>();
            // Each failing patch class is reported through `errors.Add` instead of stopping the
            // whole run.
            ModUtil.PatchAllIsolated(new Harmony("tests"), typeof(LoadTests).Assembly, errors.Add);
            // Exactly one error must be reported, and it must name the class that targets a
            // missing method.
            Assert.Contains(nameof(Player_NoSuchMethod_BrokenPatch), Assert.Single(errors));
            // `Answer` returns 0 on its own, so 42 shows that `LoadTests_Answer_Patch` was still
            // applied despite the failure beside it.
            Assert.Equal(42, Answer());
        }

        public static int Answer() => 0;

        [Fact]
        public void ObjectDBHoldsTheCompassBuiltOnTheTrophy()
        {
            Assert.NotNull(Game.Player);
            GameObject prefab = ObjectDB.instance.GetItemPrefab("NorthCompassMod_Compass");
            ItemDrop.ItemData.SharedData shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            Assert.Equal("North Compass", Localization.instance.Localize(shared.m_name));
            // A leftover "$" would mean a localization token that never resolved.
            Assert.DoesNotContain("$", Localization.instance.Localize(shared.m_description));
            Assert.False(prefab.GetComponent<MeshRenderer>().enabled);
            // Passing `true` also finds inactive particle systems; there must be exactly one, and
            // it must not be playing.
            Assert.False(prefab.GetComponentsInChildren<ParticleSystem>(true).Single().isPlaying);
            Transform attach = prefab.transform.Find("attach");
            Assert.NotNull(attach.Find("NorthCompassMod_Art"));
            Assert.NotNull(attach.Find("attachobj_unused"));

            // The vanilla trophy it was cloned from is left whole.
            Assert.True(ObjectDB.instance.GetItemPrefab("TrophyDeer").GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void LocalSpawnRefreshesTheRecipeOnceAndAnotherPlayersDoesNothing()
        {
            List<Recipe> recipes = ObjectDB.instance.m_recipes;
            Game.Player.OnSpawned();
            // After a local spawn the list holds exactly one recipe, and it builds the compass.
            Recipe recipe = Assert.Single(recipes);
            Assert.Same(ObjectDB.instance.GetItemPrefab("NorthCompassMod_Compass").GetComponent<ItemDrop>(), recipe.m_item);
            Assert.Equal(new[] { "Bronze", "FineWood" }, recipe.m_resources.Select(r => r.m_resItem.name));

            // Clearing the list first makes any recipe added by the other player's spawn show up.
            recipes.Clear();
            new GameObject("Other").AddComponent<Player>().OnSpawned();
            Assert.Empty(recipes);
            // Restores the recipe for the tests that follow.
            Game.Player.OnSpawned();
        }
    }

    /// <summary>
    /// `Player` has no "NoSuchMethod", so patching this class is expected to fail.
    /// </summary>
    [HarmonyPatch(typeof(Player), "NoSuchMethod")]
    public static class Player_NoSuchMethod_BrokenPatch
    {
        [HarmonyPostfix]
        private static void Postfix()
        {
        }
    }

    [HarmonyPatch(typeof(LoadTests), nameof(LoadTests.Answer))]
    public static class LoadTests_Answer_Patch
    {
        [HarmonyPostfix]
        private static void Postfix(ref int __result) => __result = 42;
    }
}

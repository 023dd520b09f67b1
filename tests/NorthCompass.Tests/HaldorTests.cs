/*
 * Checks the Haldor side of the mod through the shared Game: which traders list the compass and at
 * what price, how an open store follows config changes, and how HeadingReadSeconds snaps. The
 * config entries are shared by every test, so each test puts SoldByHaldor back to true and the
 * price back to its default of 120.
 */
using System.Collections.Generic;
using Xunit;

namespace NorthCompassMod.Tests
{
    public class HaldorTests
    {
        private readonly ItemDrop compass = Game.Compass.m_dropPrefab.GetComponent<ItemDrop>();

        [Fact]
        public void HaldorListsTheCompassOnceAtItsPriceWhileSold()
        {
            Trader haldor = Game.Trader("$npc_haldor");
            Trader.TradeItem entry = Assert.Single(haldor.GetAvailableItems());
            Assert.Same(compass, entry.m_prefab);
            Assert.Equal(NorthCompassPlugin.CompassPrice.Value, entry.m_price);
            // Adding the compass entry again to the trader's own items must still leave only one
            // compass row.
            haldor.m_items.Add(entry);
            Assert.Single(haldor.GetAvailableItems());
            Assert.Empty(Game.Trader("$npc_hildir").GetAvailableItems());

            NorthCompassPlugin.SoldByHaldor.Value = false;
            Assert.Empty(Game.Trader("$npc_haldor").GetAvailableItems());
            NorthCompassPlugin.SoldByHaldor.Value = true;
        }

        [Fact]
        public void ConfigChangesRebuildOnlyHaldorsOpenStore()
        {
            StoreGui store = new UnityEngine.GameObject("Store").AddComponent<StoreGui>();
            Trader haldor = Game.Trader("$npc_haldor");
            store.Show(haldor);
            NorthCompassPlugin.CompassPrice.Value = 250;
            Assert.Equal(250, Assert.Single(store.m_itemList).m_price);
            NorthCompassPlugin.SoldByHaldor.Value = false;
            Assert.Empty(store.m_itemList);
            NorthCompassPlugin.SoldByHaldor.Value = true;

            store.Show(Game.Trader("$npc_hildir"));
            List<Trader.TradeItem> shown = store.m_itemList;
            NorthCompassPlugin.CompassPrice.Value = 300;
            // Getting the same list object back shows that the price change did not rebuild a
            // Hildir store.
            Assert.Same(shown, store.m_itemList);

            store.Show(haldor);
            shown = store.m_itemList;
            store.Hide();
            NorthCompassPlugin.CompassPrice.Value = 120;
            // After Hide the store has no trader, so a config change leaves its last list
            // untouched.
            Assert.Same(shown, store.m_itemList);
        }

        [Fact]
        public void HeadingReadSecondsSnapsToItsStep()
        {
            NorthCompassPlugin.HeadingReadSeconds.Value = 2.3f;
            Assert.Equal(2.5f, NorthCompassPlugin.HeadingReadSeconds.Value);
        }
    }
}

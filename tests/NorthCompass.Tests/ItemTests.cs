/*
 * Checks how the game's own flows treat the compass through the shared Game. Its first pick-up is
 * announced as an item and not a trophy, it takes the top inventory row, and its tooltip is only
 * its localized description.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace NorthCompassMod.Tests
{
    public class ItemTests
    {
        [Fact]
        public void TheCompassIsAnnouncedAsAnItemAndIsNoTrophy()
        {
            Player player = Game.Player;
            List<string> unlocks = MessageHud.instance.m_unlockMsgQueue;
            player.AddKnownItem(Game.Compass);
            Assert.Equal("$msg_newitem $item_northcompass", unlocks.Last());
            Assert.Empty(player.m_trophies);

            player.AddKnownItem(Game.Item("TrophyDeer"));
            Assert.Equal("$msg_newtrophy $item_trophydeer", unlocks.Last());
            // Even with the compass prefab name put into m_trophies by hand, GetTrophies is
            // expected to give only the deer trophy.
            player.m_trophies.Add("NorthCompassMod_Compass");
            Assert.Equal(new[] { "TrophyDeer" }, player.GetTrophies());
        }

        [Fact]
        public void TheCompassGoesTopFirst()
        {
            var inventory = new Inventory(8, 4);
            ItemDrop.ItemData bronze = Game.Item("Bronze");
            inventory.AddItem(bronze);
            inventory.AddItem(Game.Compass);
            // In the 8 by 4 inventory, Bronze fills from the bottom row at y 3, while the compass
            // goes to y 0.
            Assert.Equal(3, bronze.m_gridPos.y);
            Assert.Equal(0, Game.Compass.m_gridPos.y);
        }

        [Fact]
        public void TheTooltipIsJustTheLocalizedDescription()
        {
            // The compass tooltip must be exactly "Its needle finds north.", while a vanilla item
            // keeps its quality line.
            Assert.Equal(Localization.instance.Localize("$item_northcompass_description"), ItemDrop.ItemData.GetTooltip(Game.Compass, 1));
            Assert.Contains("$item_quality", ItemDrop.ItemData.GetTooltip(Game.Item("Bronze"), 1));
        }
    }
}

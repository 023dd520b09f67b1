/*
 * Tests compass use on the shared `Game.Player`. `Use` starts a reading that advances over
 * `Time.RunFrame` calls. TrueNorth turns the view north, and Heading names the direction faced.
 * Moving the view or dying ends a reading early. Using the compass while hovering an item stand
 * queues it there, unless the stand sits under a `BossStone`. Tests set and restore
 * `NorthCompassPlugin.Mode` because the setting is shared.
 */
using UnityEngine;
using Velralin.Shared;
using Xunit;

namespace NorthCompassMod.Tests
{
    public class ReadTests
    {
        private static readonly Vector3 East = new Vector3(1f, 0f, 0f);
        private readonly Player player = Game.Player;

        [Fact]
        public void TrueNorthSwingsTheViewNorthOneReadAtATimeAndMovingCancels()
        {
            NorthCompassPlugin.Mode.Value = CompassMode.TrueNorth;
            player.SetLookDir(East, 0f);
            Game.Use();
            Assert.Equal("Reading compass. . .", player.m_lastMessage);
            Time.RunFrame();
            player.m_lastMessage = null;
            // A second `Use` while a reading is running posts no new message.
            Game.Use();
            Assert.Null(player.m_lastMessage);
            // Runs frames until `RunFrame` reports false, which lets the reading finish.
            while (Time.RunFrame())
            {
            }
            Assert.Equal("Compass points North", player.m_lastMessage);
            // A z of 1 to three decimals means the view now faces due north.
            Assert.Equal(1f, player.GetLookDir().z, 3);

            player.SetLookDir(East, 0f);
            Game.Use();
            Game.MoveView(new Vector2 { x = 1f }, default);
            Assert.Equal("Compass didn't settle", player.m_lastMessage);
            // After a cancel no further frames have work to do.
            Assert.False(Time.RunFrame());
        }

        [Fact]
        public void HeadingNamesTheLookDirectionAndMovingOrDeathCancels()
        {
            NorthCompassPlugin.Mode.Value = CompassMode.Heading;
            NorthCompassPlugin.HeadingReadSeconds.Value = 1f;
            player.SetLookDir(East, 0f);
            Game.Use();
            while (Time.RunFrame())
            {
            }
            Assert.Equal("Compass points East", player.m_lastMessage);

            Game.Use();
            Game.MoveView(default, new Vector2 { y = 1f });
            Assert.Equal("Compass didn't settle", player.m_lastMessage);

            Game.Use();
            // Death stops the reading on the next frame without a "didn't settle" message, so the
            // earlier "Reading" text stays.
            player.m_dead = true;
            Assert.False(Time.RunFrame());
            player.m_dead = false;
            Assert.Equal("Reading compass. . .", player.m_lastMessage);
            Game.Use();
            while (Time.RunFrame())
            {
            }
            Assert.Equal("Compass points East", player.m_lastMessage);
            // Puts the mode back to the value the first test expects.
            NorthCompassPlugin.Mode.Value = CompassMode.TrueNorth;

            // Just west of north wraps round to North.
            Assert.Equal("North", CompassRose.Label(new Vector3(-0.1f, 0f, 1f)));
        }

        [Fact]
        public void UsingItOverAStandPutsItThereUnlessOnABossStone()
        {
            ItemStand stand = new GameObject("itemstand").AddComponent<ItemStand>();
            var bossStone = new GameObject("BossStone");
            bossStone.AddComponent<BossStone>();
            ItemStand pedestal = new GameObject("pedestal").AddComponent<ItemStand>();
            // Parenting under the `BossStone` object is what marks this stand as a boss pedestal.
            pedestal.transform.SetParent(bossStone.transform);
            ArmorStand armorStand = new GameObject("ArmorStand").AddComponent<ArmorStand>();
            player.m_lastMessage = null;
            foreach (Component hovered in new Component[] { stand, pedestal, armorStand })
            {
                Game.Hovering(player) = hovered.gameObject;
                Game.Use();
            }
            // Clears the hover so later `Use` calls in other tests are not sent to a stand.
            Game.Hovering(player) = null;
            // Only the plain stand takes the compass; the pedestal and the armor stand do not, and
            // no message is shown.
            Assert.Same(Game.Compass, stand.m_queuedItem);
            Assert.Null(pedestal.m_queuedItem);
            Assert.Null(player.m_lastMessage);
        }
    }
}

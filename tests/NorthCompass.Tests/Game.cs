using HarmonyLib;
using UnityEngine;
using Xunit;

// Harmony's patches and the game's statics are process-wide: the game starts once and tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorthCompassMod.Tests
{
    /// <summary>The game as examples/Host starts it, shared by every test.</summary>
    internal static class Game
    {
        public static readonly Player Player;
        /// <summary>
        /// Gives access to the private m_hovering, the object UseItem treats as hovered.
        /// </summary>
        public static readonly AccessTools.FieldRef<Player, GameObject> Hovering = AccessTools.FieldRefAccess<Player, GameObject>("m_hovering");

        /// <summary>Starts the game before any member of Game is used, not only its fields.</summary>
        static Game()
        {
            Player = Host.StartGame();
        }

        /// <summary>
        /// The prefab's own ItemData, so every test shares it.
        /// </summary>
        public static ItemDrop.ItemData Compass => Item(NorthCompassPlugin.PrefabName);

        public static ItemDrop.ItemData Item(string name) => ObjectDB.instance.GetItemPrefab(name).GetComponent<ItemDrop>().m_itemData;

        public static void Use() => Player.UseItem(Player.GetInventory(), Compass, true);

        /// <summary>Moves the view a few frames into a read, past the grace.</summary>
        public static void MoveView(Vector2 mouseDelta, Vector2 rightStick)
        {
            // Ten frames at 0.02 s advance Time.time by 0.2 s before any input.
            for (int frame = 0; frame < 10; frame++) Time.RunFrame();
            ZInput.m_mouseDelta = mouseDelta;
            ZInput.m_rightStick = rightStick;
            Time.RunFrame();
            // Cleared at once, so the view moves during one frame only.
            ZInput.m_mouseDelta = ZInput.m_rightStick = default;
        }

        public static Trader Trader(string name)
        {
            Trader trader = new GameObject(name).AddComponent<Trader>();
            trader.m_name = name;
            return trader;
        }
    }
}

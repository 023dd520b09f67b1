using HarmonyLib;
using UnityEngine;
using Velralin.Shared;

namespace NorthCompassMod
{
    internal static class CompassStandHelper
    {
        // Private field on Player — the object under the crosshair, read by the UseItem prefix.
        private static readonly AccessTools.FieldRef<Player, GameObject> Hovering =
            AccessTools.FieldRefAccess<Player, GameObject>("m_hovering");
        /// <summary>
        /// True iff this stand is part of a BossStone pedestal.
        /// </summary>
        public static bool IsBossStone(Component stand)
        {
            if (stand == null) return false;
            // GetComponentInParent also checks the stand's own object, not only its ancestors.
            return stand.GetComponentInParent<BossStone>() != null;
        }

        /// <summary>The object the player is currently targeting, or null.</summary>
        public static GameObject HoveredObject(Player player)
            => player != null ? Hovering(player) : null;

        /// <summary>
        /// Matched by shared name token, so every compass instance matches whatever prefab it came
        /// from.
        /// </summary>
        public static bool IsCompass(ItemDrop.ItemData item)
            => item?.m_shared != null && item.m_shared.m_name == "$item_northcompass";
    }

    /// <summary>
    /// Stand acceptance: any stand except a boss-stone pedestal takes the compass.
    /// </summary>
    [HarmonyPatch(typeof(ItemStand), nameof(ItemStand.CanAttach))]
    public static class ItemStand_CanAttach_CompassPatch
    {
        [HarmonyPostfix]
        private static void Postfix(ItemStand __instance, ItemDrop.ItemData item, ref bool __result)
        {
            if (!CompassStandHelper.IsCompass(item)) return;
            // For boss stones __result is left untouched, so vanilla decides.
            if (CompassStandHelper.IsBossStone(__instance)) return;
            __result = true;
        }
    }

    /// <summary>Using the compass from the inventory reads it.</summary>
    [HarmonyPatch(typeof(Humanoid), "UseItem")]
    public static class Humanoid_UseItem_CompassPatch
    {
        /// <summary>Extra beat past the read's own duration before another read is accepted.</summary>
        private const float BusySlack = 0.5f;
        /// <summary>
        /// Time.time deadline; 0 means free because Time.time is never negative.
        /// </summary>
        private static float _busyUntil;
        private static bool IsBusy => Time.time < _busyUntil;

        [HarmonyPrefix]
        private static bool Prefix(Humanoid __instance, Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
        {
            // True lets vanilla UseItem handle every other item.
            if (!CompassStandHelper.IsCompass(item)) return true;

            // Escape hatch: while hovering an ItemStand or ArmorStand, fall through to vanilla
            // UseItem so the compass goes onto the stand instead of being read.
            if (__instance is Player p)
            {
                var hovered = CompassStandHelper.HoveredObject(p);
                if (hovered != null && (hovered.GetComponentInParent<ItemStand>() != null
                                     || hovered.GetComponentInParent<ArmorStand>() != null))
                {
                    return true;
                }
            }

            // Non-local humanoids get false, so vanilla UseItem is skipped and nothing is read for
            // them.
            if (!(__instance is Player player) || player != Player.m_localPlayer) return false;
            // One read at a time.
            if (IsBusy) return false;
            // A mode not handled below falls through to return false, so nothing happens.
            switch (NorthCompassPlugin.Mode.Value)
            {
                case CompassMode.TrueNorth:
                    // The callback clears the gate, but if the coroutine ends without calling it
                    // (e.g. the player object is destroyed), the gate still expires after 1.8 +
                    // 0.5 = 2.3 s.
                    _busyUntil = Time.time + ViewPan.Duration + BusySlack;
                    player.Message(MessageHud.MessageType.Center, "Reading compass. . .");
                    player.StartCoroutine(ViewPan.Run(
                        player,
                        Vector3.forward, true,
                        finished =>
                        {
                            _busyUntil = 0f;
                            // The gate is cleared first so a dead or missing player never leaves
                            // reads blocked.
                            if (player == null || player.IsDead()) return;
                            player.Message(MessageHud.MessageType.Center, finished
                                ? "Compass points North"
                                : "Compass didn't settle");
                        }));
                    break;
                case CompassMode.Heading:
                {
                    float readSeconds = NorthCompassPlugin.HeadingReadSeconds.Value;
                    // Example: a 3 s read locks further reads for 3.5 s unless a handler clears
                    // the gate first.
                    _busyUntil = Time.time + readSeconds + BusySlack;
                    player.StartCoroutine(SteadyRead.Run(
                        player, readSeconds,
                        "Reading compass. . .",
                        "Compass didn't settle",
                        () =>
                        {
                            _busyUntil = 0f;
                            player.Message(MessageHud.MessageType.Center,
                                "Compass points " + CompassRose.Label(player.GetLookDir()));
                        },
                        () => _busyUntil = 0f));
                    break;
                }
            }
            // False skips vanilla UseItem for every compass use that reaches here, including
            // ignored ones while busy.
            return false;
        }
    }
}

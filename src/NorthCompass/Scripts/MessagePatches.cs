using HarmonyLib;

namespace NorthCompassMod
{
    /// <summary>
    /// Picking up the compass announces a new item rather than a new trophy.
    /// Targeted rewrite (rather than blanket prefix) so the "new trophy" alert still
    /// fires for every other trophy.
    /// </summary>
    [HarmonyPatch(typeof(MessageHud), nameof(MessageHud.QueueUnlockMsg))]
    public static class MessageHud_QueueUnlockMsg_CompassPatch
    {
        [HarmonyPrefix]
        private static void Prefix(ref string topic, string description)
        {
            // Only topic is by ref; rewriting it changes what the original call queues, while
            // description is only read.
            if (topic == "$msg_newtrophy" && description == "$item_northcompass")
            {
                topic = "$msg_newitem";
            }
        }
    }
}

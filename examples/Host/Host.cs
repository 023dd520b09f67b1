// The host's part, in the stand-in game of stubs/: BepInEx loads the plugin, the game wakes its ObjectDB
// and spawns the local player, who then reads the compass from the inventory.
using NorthCompassMod;
using UnityEngine;

public static class Host
{
    public static void Main()
    {
        Player player = StartGame();
        ItemDrop.ItemData compass = ObjectDB.instance.GetItemPrefab(NorthCompassPlugin.PrefabName).GetComponent<ItemDrop>().m_itemData;
        player.GetInventory().AddItem(compass);
        player.UseItem(player.GetInventory(), compass, true);
        // Steps frames until no coroutine is left running.
        while (Time.RunFrame())
        {
        }
    }

    /// <summary>Starts the mod as BepInEx and the game do; returns the local player.</summary>
    public static Player StartGame()
    {
        // The plugin's Awake, with its config and Harmony setup, runs here, before ObjectDB wakes
        // at SetActive below.
        new GameObject("BepInEx_Manager").AddComponent<NorthCompassPlugin>();
        new GameObject("Hud").AddComponent<MessageHud>();
        var main = new GameObject("_GameMain");
        // While inactive, ObjectDB does not wake on AddComponent; it wakes at SetActive below,
        // once m_items holds what the postfix and the recipe look up.
        main.SetActive(false);
        ObjectDB db = main.AddComponent<ObjectDB>();
        GameObject trophy = Item("TrophyDeer", ItemDrop.ItemData.ItemType.Trophy);
        trophy.AddComponent<MeshRenderer>();
        trophy.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        var attach = new GameObject("attach");
        attach.transform.SetParent(trophy.transform);
        var attachObj = new GameObject("attachobj");
        attachObj.transform.SetParent(attach.transform);
        attachObj.AddComponent<ParticleSystem>();
        db.m_items.AddRange(new[] { trophy, Item("Bronze", ItemDrop.ItemData.ItemType.Material), Item("FineWood", ItemDrop.ItemData.ItemType.Material) });
        main.SetActive(true);
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer.OnSpawned();
        return Player.m_localPlayer;
    }

    private static GameObject Item(string name, ItemDrop.ItemData.ItemType type)
    {
        var item = new GameObject(name);
        ItemDrop.ItemData.SharedData shared = item.AddComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name = "$item_" + name.ToLowerInvariant();
        shared.m_itemType = type;
        return item;
    }
}

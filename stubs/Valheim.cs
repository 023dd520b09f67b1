// Plain stand-in for the game Valheim (served by no registry here): the members the mod calls, and the
// game's own flows that its jobs pass through (first pick-up, inventory slots, stands, stores).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public struct Vector2i
{
    public int x, y;
}

public class Character : MonoBehaviour
{
    public bool m_dead;
    private Vector3 m_lookDir = Vector3.forward;

    public bool IsDead() => m_dead;
    public Vector3 GetLookDir() => m_lookDir;
    /// <summary>
    /// The transition time is ignored here and the look direction changes at once, whereas the game
    /// uses it to turn the look smoothly.
    /// </summary>
    public void SetLookDir(Vector3 dir, float transitionTime) => m_lookDir = dir;
    protected virtual GameObject GetHoverObject() => null;
}

public class Humanoid : Character
{
    private readonly Inventory m_inventory = new Inventory(8, 4);

    public Inventory GetInventory() => m_inventory;

    /// <summary>Vanilla use: the hovered stand takes the item when it can.</summary>
    public void UseItem(Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
    {
        ItemStand stand = GetHoverObject()?.GetComponentInParent<ItemStand>();
        if (stand == null || !stand.CanAttach(item)) return;
        stand.m_queuedItem = item;
        inventory.RemoveItem(item);
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    /// <summary>The last text the player was shown.</summary>
    public string m_lastMessage;
    public HashSet<string> m_trophies = new HashSet<string>();
    private readonly HashSet<string> m_knownMaterial = new HashSet<string>();
    private GameObject m_hovering = null;

    /// <summary>
    /// Empty in this stub, whereas the game's OnSpawned does the player's spawn setup.
    /// </summary>
    public void OnSpawned()
    {
    }

    protected override GameObject GetHoverObject() => m_hovering;

    public void Message(MessageHud.MessageType type, string msg)
    {
        m_lastMessage = msg;
        Console.WriteLine(msg);
    }

    /// <summary>A first pick-up: a trophy is added and announced as one, anything else as a new item.</summary>
    public void AddKnownItem(ItemDrop.ItemData item)
    {
        if (!m_knownMaterial.Add(item.m_shared.m_name)) return;
        bool trophy = item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Trophy;
        if (trophy) AddTrophy(item);
        MessageHud.instance.QueueUnlockMsg(trophy ? "$msg_newtrophy" : "$msg_newitem", item.m_shared.m_name);
    }

    public void AddTrophy(ItemDrop.ItemData item)
    {
        if (item.m_dropPrefab != null) m_trophies.Add(item.m_dropPrefab.name);
    }

    public List<string> GetTrophies() => new List<string>(m_trophies);
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width;
    private readonly int m_height;

    public Inventory(int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    /// <summary>Puts the item in the first empty slot, rows from the top when TopFirst says so, else from the bottom.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        // Never stacks onto items already present, whereas the game's AddItem fills matching
        // stacks before it looks for an empty slot.
        bool topFirst = TopFirst(item);
        for (int slot = 0; slot < m_width * m_height; slot++)
        {
            var pos = new Vector2i { x = slot % m_width, y = topFirst ? slot / m_width : m_height - 1 - slot / m_width };
            if (m_inventory.Exists(other => other.m_gridPos.x == pos.x && other.m_gridPos.y == pos.y)) continue;
            item.m_gridPos = pos;
            m_inventory.Add(item);
            return true;
        }
        return false;
    }

    public bool RemoveItem(ItemDrop.ItemData item) => m_inventory.Remove(item);

    private bool TopFirst(ItemDrop.ItemData item) => item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Helmet;
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    /// <summary>Ties the item to the prefab it drops as.</summary>
    private void Awake() => m_itemData.m_dropPrefab = gameObject;

    [Serializable]
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;
        public Vector2i m_gridPos;

        /// <summary>The game's longer tooltip: the description, then the item's stats.</summary>
        public static string GetTooltip(ItemData item, int qualityLevel)
            => $"{item.m_shared.m_description}\n$item_quality: {qualityLevel}";

        public enum ItemType
        {
            None,
            Material,
            Helmet,
            Trophy
        }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType;
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();

    private void Awake() => instance = this;

    /// <summary>
    /// Searches m_items by name on every call, so an item appended after Awake is found at once;
    /// the game's ObjectDB looks names up in a hash table that it rebuilds from m_items.
    /// </summary>
    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Piece : MonoBehaviour
{
    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
    }
}

public class Localization
{
    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public static Localization instance { get; } = new Localization();

    public void AddWord(string key, string value) => m_translations[key] = value;

    /// <summary>Puts its word in place of each $token that has one.</summary>
    public string Localize(string text)
        => Regex.Replace(text, @"\$(\w+)", token => m_translations.TryGetValue(token.Groups[1].Value, out string word) ? word : token.Value);
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType
    {
        Center
    }

    public static MessageHud instance;
    public List<string> m_unlockMsgQueue = new List<string>();

    private void Awake() => instance = this;

    public void QueueUnlockMsg(string topic, string description) => m_unlockMsgQueue.Add($"{topic} {description}");
}

public static class ZInput
{
    /// <summary>Set as a player's mouse and right stick would.</summary>
    public static Vector2 m_mouseDelta;
    public static Vector2 m_rightStick;

    public static Vector2 GetMouseDelta() => m_mouseDelta;
    public static float GetJoyRightStickX() => m_rightStick.x;
    public static float GetJoyRightStickY() => m_rightStick.y;
}

public class ItemStand : MonoBehaviour
{
    public List<ItemDrop.ItemData.ItemType> m_supportedTypes = new List<ItemDrop.ItemData.ItemType>();
    /// <summary>The item put on the stand.</summary>
    public ItemDrop.ItemData m_queuedItem;

    public bool CanAttach(ItemDrop.ItemData item) => m_supportedTypes.Contains(item.m_shared.m_itemType);
}

public class ArmorStand : MonoBehaviour
{
}

public class BossStone : MonoBehaviour
{
}

public class EffectList
{
}

public class Trader : MonoBehaviour
{
    public string m_name = "";
    public List<TradeItem> m_items = new List<TradeItem>();

    /// <summary>A new list of the trader's own items each call.</summary>
    public List<TradeItem> GetAvailableItems() => new List<TradeItem>(m_items);

    [Serializable]
    public class TradeItem
    {
        public ItemDrop m_prefab;
        public int m_stack;
        public int m_price;
        public string m_requiredGlobalKey;
        public string m_name;
        public string m_tooltip;
        public string m_buyKey;
        public string m_incrementKey;
        public int m_incrementAmount;
        public EffectList m_buyPlayerEffects;
    }
}

public class StoreGui : MonoBehaviour
{
    public static StoreGui instance;
    /// <summary>The rows the open store shows.</summary>
    public List<Trader.TradeItem> m_itemList = new List<Trader.TradeItem>();
    private Trader m_trader;

    private void Awake() => instance = this;

    public static bool IsVisible() => instance != null && instance.m_trader != null;

    public void Show(Trader trader)
    {
        m_trader = trader;
        FillList();
    }

    public void Hide() => m_trader = null;

    private void FillList() => m_itemList = m_trader.GetAvailableItems();
}

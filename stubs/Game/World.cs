// Stand-in for the game's world objects that the mod clones or patches: Pickable, Plant, Fermenter and
// Trader, each doing its small real work on the stand-in clock.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Pickable : MonoBehaviour, Interactable
{
    public GameObject m_itemPrefab;
    public int m_amount = 1;
    private bool m_picked;
    [NonSerialized] private ZNetView m_nview;

    private void Awake() { m_nview = GetComponent<ZNetView>(); }

    /// <summary>Picking gives the item to the picker and marks the plant picked.</summary>
    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        // Here the item goes straight into the picker's inventory, and the pick is never undone.
        // The game's pickable drops the item through its owner and can respawn.
        if (m_picked || repeat) return false;
        character.GetInventory().AddItem(m_itemPrefab, m_amount);
        m_picked = true;
        if (m_nview != null && m_nview.IsValid()) m_nview.GetZDO().Set("picked".GetStableHashCode(), true);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) { return false; }
}

public class Plant : MonoBehaviour
{
    public string m_name = "Plant";
    public float m_growTime = 10f;
    public float m_growTimeMax = 2000f;
    public GameObject[] m_grownPrefabs = new GameObject[0];
    [NonSerialized] private ZNetView m_nview;

    private void Awake() { m_nview = GetComponent<ZNetView>(); }

    private void Start()
    {
        ZDO zdo = m_nview.GetZDO();
        if (zdo.GetLong("plantTime", 0L) == 0L) zdo.Set("plantTime", ZNet.instance.GetTime().Ticks);
        zdo.Set("growTime", UnityEngine.Random.Range(m_growTime, Math.Max(m_growTime, m_growTimeMax)));
        InvokeRepeating("SUpdate", 10f, 10f);
    }

    /// <summary>Once its grow time has passed, the plant is replaced by what it grows into.</summary>
    private void SUpdate()
    {
        // Growth here checks only the elapsed time. The game's plant also needs the right biome
        // and free space, and it can wither.
        ZDO zdo = m_nview.GetZDO();
        double age = (ZNet.instance.GetTime().Ticks - zdo.GetLong("plantTime", 0L)) / (double)TimeSpan.TicksPerSecond;
        if (age < zdo.GetFloat("growTime", m_growTime) || m_grownPrefabs.Length == 0) return;
        GameObject grown = m_grownPrefabs[UnityEngine.Random.Range(0, m_grownPrefabs.Length)];
        UnityEngine.Object.Instantiate(grown, transform.position, transform.rotation);
        ZNetScene.instance.Destroy(gameObject);
    }
}

public class Fermenter : MonoBehaviour, Interactable
{
    public float m_fermentationDuration = 2400f;
    public EffectList m_addedEffects = new EffectList();
    public EffectList m_tapEffects = new EffectList();
    public List<ItemConversion> m_conversion = new List<ItemConversion>();
    [NonSerialized] private ZNetView m_nview;

    [Serializable]
    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
        public int m_producedItems = 4;
    }

    private void Awake() { m_nview = GetComponent<ZNetView>(); }

    private ItemConversion GetItemConversion(string itemName)
    {
        foreach (ItemConversion c in m_conversion)
            if (c.m_from != null && c.m_from.gameObject.name == itemName) return c;
        return null;
    }

    /// <summary>Takes one of an item that has a conversion, while empty.</summary>
    public bool UseItem(Humanoid user, ItemDrop.ItemData item)
    {
        // There is no roof or exposure check here, unlike the game's fermenter, which only works
        // under cover.
        ZDO zdo = m_nview.GetZDO();
        if (zdo.GetString("Content") != "" || item.m_dropPrefab == null || GetItemConversion(item.m_dropPrefab.name) == null)
            return false;
        user.GetInventory().RemoveItem(item, 1);
        zdo.Set("Content", item.m_dropPrefab.name);
        zdo.Set("StartTime", ZNet.instance.GetTime().Ticks);
        m_addedEffects.Create(transform.position, transform.rotation);
        return true;
    }

    /// <summary>Once fermented, tapping drops the conversion's produced items.</summary>
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        ZDO zdo = m_nview.GetZDO();
        ItemConversion c = GetItemConversion(zdo.GetString("Content"));
        if (hold || c == null) return false;
        double age = (ZNet.instance.GetTime().Ticks - zdo.GetLong("StartTime")) / (double)TimeSpan.TicksPerSecond;
        if (age < m_fermentationDuration) return false;
        zdo.Set("Content", "");
        m_tapEffects.Create(transform.position, transform.rotation);
        ItemDrop.ItemData result = c.m_to.m_itemData.Clone();
        result.m_dropPrefab = c.m_to.gameObject;
        ItemDrop.DropItem(result, c.m_producedItems, transform.position + Vector3.up, Quaternion.identity);
        return true;
    }
}

public class Trader : MonoBehaviour
{
    public string m_name = "";
    public List<TradeItem> m_items = new List<TradeItem>();

    [Serializable]
    public class TradeItem
    {
        public ItemDrop m_prefab;
        public int m_stack = 1;
        public int m_price = 100;
        public string m_requiredGlobalKey = "";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start() { }

    /// <summary>The items on sale now: those without a global key, or whose key is set.</summary>
    public List<TradeItem> GetAvailableItems()
    {
        List<TradeItem> list = new List<TradeItem>();
        foreach (TradeItem item in m_items)
            if (string.IsNullOrEmpty(item.m_requiredGlobalKey) || ZoneSystem.instance.GetGlobalKey(item.m_requiredGlobalKey))
                list.Add(item);
        return list;
    }
}

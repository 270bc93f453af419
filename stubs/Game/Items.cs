// Stand-in for the game's items and building: ItemDrop and its item data, Inventory, Piece, PieceTable,
// CraftingStation, Recipe, Container and EffectList.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    private void Awake()
    {
        if (m_itemData.m_dropPrefab == null && ObjectDB.instance != null)
            m_itemData.m_dropPrefab = ObjectDB.instance.GetItemPrefab(name.Replace("(Clone)", ""));
    }

    /// <summary>Puts a stack of the item into the world at the given place.</summary>
    public static ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        ItemDrop drop = UnityEngine.Object.Instantiate(item.m_dropPrefab, position, rotation).GetComponent<ItemDrop>();
        drop.m_itemData = item.Clone();
        drop.m_itemData.m_stack = amount;
        return drop;
    }

    [Serializable]
    public class ItemData
    {
        public int m_stack = 1;
        public SharedData m_shared = new SharedData();
        [NonSerialized] public GameObject m_dropPrefab;

        /// <summary>A copy of the stack; the shared data stays shared, as in the game.</summary>
        public ItemData Clone() { return (ItemData)MemberwiseClone(); }

        public enum ItemType { None = 0, Material = 1, Consumable = 2 }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Material;
            public Sprite[] m_icons = new Sprite[0];
            public int m_maxStackSize = 1;
            public float m_weight = 1f;
            public float m_food, m_foodStamina, m_foodEitr, m_foodBurnTime, m_foodRegen;
            public StatusEffect m_consumeStatusEffect;
        }
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public List<ItemDrop.ItemData> GetAllItems() { return m_inventory; }

    /// <summary>Adds the prefab's item in stacks of at most its stack size.</summary>
    public void AddItem(GameObject prefab, int amount)
    {
        // This stub always appends new stacks and never tops up existing ones or checks for space,
        // unlike the game's Inventory, which fills matching stacks first and is bounded by its
        // grid.
        ItemDrop drop = prefab.GetComponent<ItemDrop>();
        while (amount > 0)
        {
            ItemDrop.ItemData item = drop.m_itemData.Clone();
            item.m_dropPrefab = prefab;
            item.m_stack = Math.Min(amount, Math.Max(1, item.m_shared.m_maxStackSize));
            amount -= item.m_stack;
            m_inventory.Add(item);
        }
    }

    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true)
    {
        // Quality and world level are ignored in this stub, while the game counts only items of
        // the given quality when one is passed.
        int count = 0;
        foreach (ItemDrop.ItemData item in m_inventory)
            if (item.m_shared.m_name == name) count += item.m_stack;
        return count;
    }

    public void RemoveItem(string name, int amount, int itemQuality = -1, bool worldLevelBased = true)
    {
        foreach (ItemDrop.ItemData item in m_inventory.ToArray())
            if (amount > 0 && item.m_shared.m_name == name)
            {
                int take = Math.Min(amount, item.m_stack);
                RemoveItem(item, take);
                amount -= take;
            }
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item)) return false;
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
        return true;
    }
}

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc = 0, Crafting = 1, BuildingWorkbench = 2, Furniture = 4 }

    public string m_name = "";
    public string m_description = "";
    public Sprite m_icon;
    public PieceCategory m_category;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel;
        public bool m_recover = true;
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class CraftingStation : MonoBehaviour
{
    public string m_name = "";
}

public class Container : MonoBehaviour
{
    public string m_name = "";
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public CraftingStation m_craftingStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

[Serializable]
public class EffectList
{
    public EffectData[] m_effectPrefabs = new EffectData[0];

    /// <summary>Places a copy of each enabled effect prefab in the world.</summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        // baseParent, scale and variant are ignored in this stub, unlike the game, which can
        // attach, scale and select variants per effect.
        List<GameObject> made = new List<GameObject>();
        foreach (EffectData e in m_effectPrefabs)
            if (e.m_enabled && e.m_prefab != null)
                made.Add(UnityEngine.Object.Instantiate(e.m_prefab, basePos, baseRot));
        return made.ToArray();
    }

    [Serializable]
    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
    }
}

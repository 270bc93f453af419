// Stands in for the SeedBed mod's germination bed (SeedBed.Functions.Germination) and its helper
// that recolours a bed (SeedBed.Functions.Helper): a bed takes seeds of an item that has a
// conversion and, when tapped, gives its yield.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SeedBed.Functions
{
    public class Germination : MonoBehaviour
    {
        // The item (prefab name) the bed holds; empty when the bed is empty.
        public string m_delayedTapItem = "";
        ItemConversion m_conversion;

        // Picks the conversion for the item put in (null when the item has none).
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConversion(string itemName)
        {
            m_conversion = GetItemConversion(itemName);
        }

        public ItemConversion GetItemConversion(string itemName)
        {
            foreach (ItemConversion c in Plugin._itemConversions)
                if (c != null && c.m_from == itemName) return c;
            return null;
        }

        // Takes the conversion's m_seedAmount seeds of the item from the user when amount covers it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddItem(Humanoid user, ItemDrop.ItemData item, int amount)
        {
            if (item == null || item.m_dropPrefab == null) return false;
            SetConversion(item.m_dropPrefab.name);
            if (m_conversion == null || amount < m_conversion.m_seedAmount || item.m_stack < m_conversion.m_seedAmount)
                return false;
            user.GetInventory().RemoveItem(item, m_conversion.m_seedAmount);
            m_delayedTapItem = item.m_dropPrefab.name;
            return true;
        }

        // Gives m_producedItems of m_to for the held item, dropped beside the bed, and empties it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedTap()
        {
            ItemConversion conv = GetItemConversion(m_delayedTapItem);
            m_delayedTapItem = "";
            if (conv == null) return;
            GameObject prefab = ObjectDB.instance.GetItemPrefab(conv.m_to);
            if (prefab == null) return;
            ItemDrop.ItemData data = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
            data.m_dropPrefab = prefab;
            ItemDrop.DropItem(data, conv.m_producedItems, transform.position + Vector3.up, Quaternion.identity);
        }
    }

    public static class Helper
    {
        // Recolours every renderer of a bed to wet soil.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeColor(GameObject bed)
        {
            foreach (Renderer r in bed.GetComponentsInChildren<Renderer>(true))
                r.material.color = new Color(0.25f, 0.18f, 0.12f);
        }
    }
}

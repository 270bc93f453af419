/*
 * Harmony postfix on Trader.Start that adds a Hops trade entry to a trader recognised as the
 * witch, but only when the hops feature is enabled and its item prefab exists. The entry's price
 * and required global key come from the Plugin config. Any exception is logged as a warning, so
 * trader startup continues.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace SapStationMod
{
    [HarmonyPatch(typeof(Trader), "Start")]
    internal static class BogWitchTraderPatch
    {
        private static void Postfix(Trader __instance)
        {
            try
            {
                if (!Plugin.HopsEnabled.Value)
                    return;
                if (HopsFeature.ItemPrefab == null)
                    return;
                if (!IsBogWitch(__instance))
                    return;

                ItemDrop drop = HopsFeature.ItemPrefab.GetComponent<ItemDrop>();
                if (drop == null)
                    return;

                // An existing entry whose prefab is named "Hops" ends the method, so repeated
                // Start calls never stack duplicate listings.
                foreach (Trader.TradeItem existing in __instance.m_items)
                {
                    if (existing.m_prefab != null && existing.m_prefab.name == "Hops")
                        return;
                }

                // The price is clamped to at least 1, so a config value of 0 or -5 sells for 1,
                // and the stack is fixed at one item.
                __instance.m_items.Add(new Trader.TradeItem
                {
                    m_prefab = drop,
                    m_stack = 1,
                    m_price = Math.Max(1, Plugin.HopsPrice.Value),
                    m_requiredGlobalKey = Plugin.HopsRequiredKey.Value
                });
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogWarning("Хміль: не вдалося додати товар Відьмі: " + ex.Message);
            }
        }

        private static bool IsBogWitch(Trader t)
        {
            // The object name, the trader's own name and the root object's name are joined and
            // lowercased, so a match in any of them counts; for example, a root named "Witch_Hut"
            // matches.
            string s = (t.name + "|" + t.m_name + "|" + t.transform.root.name).ToLowerInvariant();
            return s.Contains("witch");
        }
    }
}

// Stands in for the SeedBed mod's plug-in (GUID blacks7ar.SeedBed), a soft dependency of the mod:
// the plug-in itself and its static list of seed conversions.
using System.Collections.Generic;
using BepInEx;

namespace SeedBed
{
    [BepInPlugin("blacks7ar.SeedBed", "SeedBed", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        // What a bed accepts: m_seedAmount of m_from grow into m_producedItems of m_to.
        public static List<ItemConversion> _itemConversions = new List<ItemConversion>();
    }

    public class ItemConversion
    {
        public string m_from { get; set; }
        public string m_to { get; set; }
        public int m_seedAmount { get; set; }
        public int m_producedItems { get; set; }
    }
}

// Stand-in for Jotunn (the modding library): its logger, the configs, the custom entities and the
// managers that clone prefabs and register items, recipes, pieces, status effects and translations
// into the stand-in game.
using System;
using System.Collections.Generic;
using BepInEx.Logging;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        private static readonly ManualLogSource log = new ManualLogSource("Jotunn");

        public static void LogInfo(object data) { log.LogInfo(data); }
        public static void LogWarning(object data) { log.LogWarning(data); }
        public static void LogError(object data) { log.LogError(data); }
        public static void LogDebug(object data) { log.LogDebug(data); }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, VersionCheckOnly, EveryoneMustHaveMod }
    public enum VersionStrictness { None, Major, Minor, Patch }

    /// <summary>
    /// Nothing reads this attribute here. Jotunn checks it when peers connect and can refuse one
    /// whose mod or version differs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }

        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }
    }
}

namespace Jotunn.Extensions
{
    /// <summary>Jotunn's extension methods; the mod names the namespace and calls none of them.</summary>
    public static class GameObjectExtension { }
}

namespace Jotunn.Configs
{
    public static class CraftingStations
    {
        public const string ArtisanTable = "piece_artisanstation";
    }

    public class RequirementConfig
    {
        public string Item;
        public int Amount, AmountPerLevel;
        public bool Recover;

        public RequirementConfig(string item, int amount, int amountPerLevel = 0, bool recover = false)
        {
            Item = item;
            Amount = amount;
            AmountPerLevel = amountPerLevel;
            Recover = recover;
        }

        /// <summary>The game's requirements; an unknown item is skipped with a warning.</summary>
        internal static Piece.Requirement[] Resolve(RequirementConfig[] configs)
        {
            List<Piece.Requirement> list = new List<Piece.Requirement>();
            foreach (RequirementConfig rc in configs ?? new RequirementConfig[0])
            {
                GameObject item = ObjectDB.instance.GetItemPrefab(rc.Item);
                if (item == null)
                {
                    Jotunn.Logger.LogWarning("Requirement item '" + rc.Item + "' not found, skipped");
                    continue;
                }
                list.Add(new Piece.Requirement { m_resItem = item.GetComponent<ItemDrop>(), m_amount = rc.Amount, m_amountPerLevel = rc.AmountPerLevel, m_recover = rc.Recover });
            }
            return list.ToArray();
        }
    }

    public class ItemConfig
    {
        public string Name, Description, CraftingStation;
        public int MinStationLevel = 1;
        public RequirementConfig[] Requirements = new RequirementConfig[0];
        public Sprite[] Icons;
    }

    public class PieceConfig
    {
        public string Name, Description, PieceTable, Category, CraftingStation;
        public RequirementConfig[] Requirements = new RequirementConfig[0];
        public Sprite Icon;
    }
}

namespace Jotunn.Entities
{
    public class CustomItem
    {
        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
        internal readonly ItemConfig Config;

        public CustomItem(string name, string basePrefabName) : this(name, basePrefabName, null) { }

        /// <summary>Clones the base prefab under the new name and applies the config's name, description and icons.</summary>
        public CustomItem(string name, string basePrefabName, ItemConfig config)
        {
            Config = config;
            ItemPrefab = Managers.PrefabManager.Instance.CreateClonedPrefab(name, basePrefabName);
            ItemDrop = ItemPrefab != null ? ItemPrefab.GetComponent<ItemDrop>() : null;
            if (ItemDrop == null || config == null) return;
            ItemDrop.ItemData.SharedData shared = ItemDrop.m_itemData.m_shared;
            if (config.Name != null) shared.m_name = config.Name;
            if (config.Description != null) shared.m_description = config.Description;
            if (config.Icons != null) shared.m_icons = config.Icons;
        }

        public bool IsValid() { return ItemPrefab != null && ItemDrop != null; }
    }

    public class CustomPiece
    {
        public GameObject PiecePrefab { get; }
        public Piece Piece { get; }
        internal readonly PieceConfig Config;

        /// <summary>
        /// fixReference is ignored here. Jotunn uses it to swap mock references in the prefab for
        /// the game's real objects.
        /// </summary>
        public CustomPiece(GameObject piecePrefab, bool fixReference, PieceConfig pieceConfig)
        {
            PiecePrefab = piecePrefab;
            Config = pieceConfig;
            Piece = piecePrefab.GetComponent<Piece>() ?? piecePrefab.AddComponent<Piece>();
            if (pieceConfig.Name != null) Piece.m_name = pieceConfig.Name;
            if (pieceConfig.Description != null) Piece.m_description = pieceConfig.Description;
            if (pieceConfig.Icon != null) Piece.m_icon = pieceConfig.Icon;
        }

        public bool IsValid() { return PiecePrefab != null; }
    }

    public class CustomStatusEffect
    {
        public StatusEffect StatusEffect { get; }

        /// <summary>
        /// fixReference is ignored here, as it is in CustomPiece.
        /// </summary>
        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference)
        {
            StatusEffect = statusEffect;
        }
    }

    public class CustomLocalization
    {
        /// <summary>Adds the words of one language to the game's localization.</summary>
        public void AddTranslation(ref string language, Dictionary<string, string> words)
        {
            foreach (KeyValuePair<string, string> w in words)
                Localization.instance.AddWord(language, w.Key, w.Value);
        }
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static PrefabManager Instance { get; private set; } = new PrefabManager();
        public static event Action OnVanillaPrefabsAvailable;

        /// <summary>Jotunn keeps its clones under an inactive object, so nothing runs on them.</summary>
        private readonly GameObject container;

        private PrefabManager()
        {
            container = new GameObject("_JotunnPrefabs");
            container.SetActive(false);
        }

        internal static void Reset()
        {
            Instance = new PrefabManager();
            OnVanillaPrefabsAvailable = null;
            ItemManager.Reset();
            PieceManager.Reset();
        }

        /// <summary>Raises the event, then registers what the mods added, as Jotunn does once ObjectDB is ready.</summary>
        internal static void RaiseVanillaPrefabsAvailable()
        {
            if (OnVanillaPrefabsAvailable != null) OnVanillaPrefabsAvailable();
            ItemManager.Instance.Finish();
            PieceManager.Instance.Finish();
        }

        public GameObject GetPrefab(string name)
        {
            GameObject go = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(name) : null;
            if (go == null && ObjectDB.instance != null) go = ObjectDB.instance.GetItemPrefab(name);
            return go;
        }

        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            GameObject source = GetPrefab(baseName);
            if (source == null)
            {
                Jotunn.Logger.LogWarning("Prefab '" + baseName + "' not found, '" + name + "' not cloned");
                return null;
            }
            GameObject clone = UnityEngine.Object.Instantiate(source, container.transform);
            clone.name = name;
            return clone;
        }

        /// <summary>
        /// Only the same object is skipped here, so a second prefab with a name already in use is
        /// still added. Jotunn refuses a duplicate name with a warning.
        /// </summary>
        public void AddPrefab(GameObject prefab)
        {
            if (!ZNetScene.instance.m_prefabs.Contains(prefab)) ZNetScene.instance.m_prefabs.Add(prefab);
        }
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; private set; } = new ItemManager();
        private readonly List<CustomItem> items = new List<CustomItem>();

        internal static void Reset() { Instance = new ItemManager(); }

        /// <summary>Registers the item at once; its recipe waits for ObjectDB to hold every item (Finish).</summary>
        public bool AddItem(CustomItem customItem)
        {
            // There is no check here for a name that is already registered, unlike Jotunn's
            // AddItem, which refuses such an item.
            if (!customItem.IsValid()) return false;
            customItem.ItemDrop.m_itemData.m_dropPrefab = customItem.ItemPrefab;
            ObjectDB.instance.m_items.Add(customItem.ItemPrefab);
            PrefabManager.Instance.AddPrefab(customItem.ItemPrefab);
            items.Add(customItem);
            return true;
        }

        public bool AddStatusEffect(CustomStatusEffect customStatusEffect)
        {
            ObjectDB.instance.m_StatusEffects.Add(customStatusEffect.StatusEffect);
            return true;
        }

        /// <summary>Adds a recipe for each item whose config names a station or requirements.</summary>
        internal void Finish()
        {
            foreach (CustomItem customItem in items)
            {
                ItemConfig config = customItem.Config;
                if (config == null || (config.CraftingStation == null && (config.Requirements == null || config.Requirements.Length == 0)))
                    continue;
                Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
                recipe.name = "Recipe_" + customItem.ItemPrefab.name;
                recipe.m_item = customItem.ItemDrop;
                recipe.m_minStationLevel = config.MinStationLevel;
                recipe.m_craftingStation = Station(config.CraftingStation);
                recipe.m_resources = RequirementConfig.Resolve(config.Requirements);
                ObjectDB.instance.m_recipes.Add(recipe);
            }
        }

        internal static CraftingStation Station(string name)
        {
            GameObject go = string.IsNullOrEmpty(name) ? null : PrefabManager.Instance.GetPrefab(name);
            return go != null ? go.GetComponent<CraftingStation>() : null;
        }
    }

    public class PieceManager
    {
        public static PieceManager Instance { get; private set; } = new PieceManager();
        private readonly List<CustomPiece> pieces = new List<CustomPiece>();

        internal static void Reset() { Instance = new PieceManager(); }

        public bool AddPiece(CustomPiece customPiece)
        {
            PrefabManager.Instance.AddPrefab(customPiece.PiecePrefab);
            pieces.Add(customPiece);
            return true;
        }

        /// <summary>Puts each piece into its table ("Hammer" is the game's _HammerPieceTable) with its requirements and station.</summary>
        internal void Finish()
        {
            foreach (CustomPiece customPiece in pieces)
            {
                PieceConfig config = customPiece.Config;
                // Only a short name works here ("Hammer" gives _HammerPieceTable). A full table
                // name gets a second prefix and is not found, while Jotunn accepts both forms.
                GameObject tableObject = PrefabManager.Instance.GetPrefab("_" + config.PieceTable + "PieceTable");
                PieceTable table = tableObject != null ? tableObject.GetComponent<PieceTable>() : null;
                if (table == null)
                {
                    Jotunn.Logger.LogWarning("Piece table '" + config.PieceTable + "' not found");
                    continue;
                }
                Piece piece = customPiece.Piece;
                piece.m_resources = RequirementConfig.Resolve(config.Requirements);
                piece.m_craftingStation = ItemManager.Station(config.CraftingStation);
                Piece.PieceCategory category;
                // A name that is not in the game's enum leaves the piece's category unchanged
                // here. Jotunn creates a custom category for it.
                if (config.Category != null && Enum.TryParse(config.Category, out category)) piece.m_category = category;
                table.m_pieces.Add(customPiece.PiecePrefab);
            }
        }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();
        private readonly CustomLocalization localization = new CustomLocalization();

        public CustomLocalization GetLocalization() { return localization; }
    }
}

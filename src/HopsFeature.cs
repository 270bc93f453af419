/*
 * Adds hops as a buyable item, a cultivator sapling and a grown plant, all cloned from the carrot
 * prefabs and given a matte model built from the carrot seeds' material. Register must build the
 * item first: its prefab goes into the grown plant's pickable, and the grown plant then becomes
 * the sapling's only grown prefab. The sapling is added to the cultivator and costs one hops to
 * plant. SetupSeedBed patches SeedBed only when hops and the integration are both on and that
 * plug-in is loaded.
 */
using System;
using BepInEx.Bootstrap;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace SapStationMod
{
    /// <summary>
    /// Хміль: предмет (купується у Відьми з боліт), рослина для пропашника
    /// та доросла рослина, що дає хміль. За наявності SeedBed — ще й грядка.
    /// </summary>
    internal static class HopsFeature
    {
        /// <summary>
        /// The key looked up in Chainloader.PluginInfos to tell whether SeedBed is loaded.
        /// </summary>
        private const string SeedBedGuid = "blacks7ar.SeedBed";

        /// <summary>
        /// The Hops item's prefab; null until Register has run, and it stays null with hops off.
        /// </summary>
        public static GameObject ItemPrefab;

        public static void SetupSeedBed(Harmony harmony)
        {
            // SeedBed is only patched when it is loaded and both settings allow it.
            if (!Plugin.HopsEnabled.Value || !Plugin.SeedBedIntegration.Value) return;
            if (!Chainloader.PluginInfos.ContainsKey(SeedBedGuid)) return;
            SeedBedCompat.Install(harmony);
        }

        public static void Register()
        {
            if (!Plugin.HopsEnabled.Value) return;

            try
            {
                // Усі матеріали хмелю — матові відтінки матеріалу насіння-шаблону.
                var seeds = PrefabManager.Instance.GetPrefab("CarrotSeeds");
                // The first renderer with a material wins, inactive children included, and later
                // renderers are ignored.
                Material baseMat = null;
                if (seeds != null)
                    foreach (var r in seeds.GetComponentsInChildren<Renderer>(true))
                        if (baseMat == null && r.sharedMaterial != null) baseMat = r.sharedMaterial;
                // Without a base material, nothing is registered at all: item, plant and sapling
                // are all skipped.
                if (baseMat == null)
                {
                    Jotunn.Logger.LogWarning("Хміль: не знайдено матеріал шаблону (CarrotSeeds), хміль пропущено.");
                    return;
                }
                var mats = HopsModel.Materials(baseMat);

                // Предмет: без рецепта, його купують у Відьми.
                var item = new CustomItem("Hops", "CarrotSeeds");
                if (!item.IsValid())
                {
                    Jotunn.Logger.LogWarning("Хміль: не вдалося створити предмет на основі 'CarrotSeeds'.");
                    return;
                }
                var shared = item.ItemDrop.m_itemData.m_shared;
                shared.m_name = "$item_sapstation_hops";
                shared.m_description = "$item_sapstation_hops_desc";
                // A null icon leaves the icons copied from the carrot seeds.
                var icon = StationIcons.Create(StationIcons.Blank, "Hops_icon");
                if (icon != null) shared.m_icons = new[] { icon };
                BeerFeature.StripVisuals(item.ItemPrefab);
                HopsModel.BuildCluster(BeerFeature.NewRoot(item.ItemPrefab, "HopsModel"), mats);
                ItemManager.Instance.AddItem(item);
                // Set only after the item is added, and read by the pickable below, so that the
                // grown plant drops this item.
                ItemPrefab = item.ItemPrefab;

                // Доросла рослина: SeedBedCompat шукає саме назву Pickable_Hops.
                var grown = PrefabManager.Instance.CreateClonedPrefab("Pickable_Hops", "Pickable_Carrot");
                var pickable = grown.GetComponent<Pickable>();
                pickable.m_itemPrefab = ItemPrefab;
                // The yield is at least 1: a configured 0 or -3 gives 1.
                pickable.m_amount = Mathf.Max(1, Plugin.HopsYield.Value);
                BeerFeature.StripVisuals(grown);
                HopsModel.BuildPlant(BeerFeature.NewRoot(grown, "HopsModel"), mats);
                grown.AddComponent<HopsPickableCleanup>();
                PrefabManager.Instance.AddPrefab(grown);

                // Саджанець для пропашника: росте 1500–2000 с (за замовчуванням) у Pickable_Hops.
                var sapling = PrefabManager.Instance.CreateClonedPrefab("sapling_sapstation_hops", "sapling_carrot");
                var plant = sapling.GetComponent<Plant>();
                plant.m_name = "$piece_sapstation_hops";
                plant.m_growTime = Plugin.HopsGrowMin.Value;
                // The maximum is never below the minimum: with a minimum of 2000 and a maximum of
                // 1500, both are 2000.
                plant.m_growTimeMax = Mathf.Max(Plugin.HopsGrowMin.Value, Plugin.HopsGrowMax.Value);
                plant.m_grownPrefabs = new[] { grown };
                BeerFeature.StripVisuals(sapling);
                HopsModel.BuildSprout(BeerFeature.NewRoot(sapling, "HopsModel"), mats);

                // Planting consumes one hops item, and removing the sapling gives it back.
                var pieceConfig = new PieceConfig
                {
                    Name = "$piece_sapstation_hops",
                    Description = "$piece_sapstation_hops_desc",
                    PieceTable = "Cultivator",
                    Requirements = new[] { new RequirementConfig("Hops", 1, 0, true) }
                };
                PieceManager.Instance.AddPiece(new CustomPiece(sapling, false, pieceConfig));
                Jotunn.Logger.LogInfo("Хміль додано: предмет, рослина для пропашника, доросла рослина");
            }
            catch (Exception ex)
            {
                // An exception stops the remaining steps, but a step already done, such as adding
                // the item, is not undone.
                Jotunn.Logger.LogError($"Не вдалося додати хміль: {ex}");
            }
        }
    }
}

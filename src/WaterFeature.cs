/*
 * Adds a hammer-built well and the SapStationWater item. BindConfig must run before Register,
 * because Register reads Enabled without a null check. Register first takes the wood chest's
 * material to make water and stone colours, then clones Sap into the water item. Next it clones
 * the wood chest into the well, removes its Container and replaces its visuals with a stone ring
 * and a water disc. Finally it attaches WaterWell and registers the well with a cost parsed from
 * config. A failure after the material step is logged, and whatever was already registered stays
 * in place.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace SapStationMod
{
    /// <summary>
    /// Колодязь (будується молотом) і вода SapStationWater, яку він накопичує.
    /// </summary>
    internal static class WaterFeature
    {
        public static ConfigEntry<bool> Enabled;
        /// <summary>
        /// With the defaults, going from empty to full takes 20 × 60 = 1200 s, following the two
        /// descriptions.
        /// </summary>
        public static ConfigEntry<int> MaxWater;
        public static ConfigEntry<float> SecondsPerWater;
        /// <summary>
        /// Parsed by BeerFeature.ParseRecipe only inside Register, so edits made later do not
        /// change an already registered well.
        /// </summary>
        public static ConfigEntry<string> Recipe;

        /// <summary>
        /// Water-blue copy of the chest's wood material; null until Register has run.
        /// </summary>
        public static Material WaterMaterial;

        public static void BindConfig(ConfigFile config)
        {
            Enabled = config.Bind("Water", "Enabled", true, "Додати колодязь, що накопичує воду");
            MaxWater = config.Bind("Water", "MaxWater", 20, "Максимум води, яку накопичує колодязь");
            SecondsPerWater = config.Bind("Water", "SecondsPerWater", 60f,
                "Раз на скільки секунд колодязь набирає одну воду");
            Recipe = config.Bind("Water", "Recipe", "Stone:20, Wood:10",
                "Вартість будівництва колодязя: Префаб:кількість, через кому");
        }

        public static void Register()
        {
            // This line is outside the try, so calling Register before BindConfig throws a
            // NullReferenceException here.
            if (!Enabled.Value) return;

            try
            {
                // Вода й камінь колодязя — кольорові копії деревного матеріалу скрині.
                var chest = PrefabManager.Instance.GetPrefab("piece_chest_wood");
                var wood = chest != null ? BeerFeature.FindWood(chest) : null;
                if (wood == null)
                {
                    // Without the wood material nothing is registered at all: no water item and no
                    // well.
                    Jotunn.Logger.LogWarning("Колодязь: не знайдено матеріал дерева скрині, колодязь пропущено.");
                    return;
                }
                // WaterMaterial is set before the item and the well are made, so it stays non-null
                // even if a later step returns or throws.
                WaterMaterial = StationModel.Flat(wood, new Color(0.20f, 0.45f, 0.75f));
                var stone = StationModel.Flat(wood, new Color(0.45f, 0.45f, 0.47f));

                // The item starts as a clone of Sap and keeps all its other stats. Only the name,
                // description and icon change below.
                var item = new CustomItem("SapStationWater", "Sap");
                if (!item.IsValid())
                {
                    Jotunn.Logger.LogWarning("Колодязь: не вдалося створити воду на основі 'Sap'.");
                    return;
                }
                var shared = item.ItemDrop.m_itemData.m_shared;
                shared.m_name = "$item_sapstation_water";
                shared.m_description = "$item_sapstation_water_desc";
                var icon = StationIcons.Create(StationIcons.Blank, "SapStationWater_icon");
                // A null icon leaves Sap's icons in place.
                if (icon != null) shared.m_icons = new[] { icon };
                // The item is registered before the well is built, so it remains registered even
                // if building the well throws.
                ItemManager.Instance.AddItem(item);

                var well = PrefabManager.Instance.CreateClonedPrefab("piece_sapstation_well", "piece_chest_wood");
                // Колодязь не скриня: прибираємо Container, як і в станції.
                var container = well.GetComponent<Container>();
                // DestroyImmediate is used because Destroy is deferred until the end of the frame,
                // which would leave the Container in place when the piece is registered below.
                if (container != null) UnityEngine.Object.DestroyImmediate(container);

                // Проста модель: кам'яне кільце і поверхня води трохи вище за нього.
                BeerFeature.StripVisuals(well);
                var root = BeerFeature.NewRoot(well, "WellModel");
                // A cylinder primitive is 2 units tall, so a y scale of 0.4 centred at 0.4 gives a
                // ring 1.2 wide from y 0 to 0.8. The water disc at 0.8 is 1.0 wide and spans 0.78
                // to 0.82, inside the rim and level with its top.
                StationModel.Part(root, PrimitiveType.Cylinder, "WellRing",
                    new Vector3(0f, 0.4f, 0f), new Vector3(1.2f, 0.4f, 1.2f), stone);
                StationModel.Part(root, PrimitiveType.Cylinder, "WellWater",
                    new Vector3(0f, 0.8f, 0f), new Vector3(1.0f, 0.02f, 1.0f), WaterMaterial);
                // WaterWell is added only after the model is built, so it joins a prefab that
                // already has its final children.
                well.AddComponent<WaterWell>();

                var pieceConfig = new PieceConfig
                {
                    Name = "$sapwell_name",
                    Description = "$sapwell_desc",
                    PieceTable = "Hammer",
                    Category = "Crafting",
                    Requirements = BeerFeature.ParseRecipe(Recipe.Value)
                };
                PieceManager.Instance.AddPiece(new CustomPiece(well, false, pieceConfig));
                Jotunn.Logger.LogInfo("Колодязь додано");
            }
            catch (Exception ex)
            {
                // The whole exception is logged, including its stack trace, unlike the one-line
                // warnings above.
                Jotunn.Logger.LogError($"Не вдалося додати колодязь: {ex}");
            }
        }

        public static void AddLocalization()
        {
            var loc = LocalizationManager.Instance.GetLocalization();
            string lang = "English";
            loc.AddTranslation(ref lang, new Dictionary<string, string>
            {
                { "sapwell_name", "Well" },
                { "sapwell_desc", "Slowly fills with water. E takes the water." },
                { "sapwell_stored", "Water" },
                { "sapwell_take", "Take water" },
                { "sapwell_empty", "The well is empty" },
                { "sapwell_taken", "Water taken: {0}" },
                { "item_sapstation_water", "Water" },
                { "item_sapstation_water_desc", "Clean well water." }
            });
            lang = "Ukrainian";
            loc.AddTranslation(ref lang, new Dictionary<string, string>
            {
                { "sapwell_name", "Колодязь" },
                { "sapwell_desc", "Поволі наповнюється водою. E забирає воду." },
                { "sapwell_stored", "Вода" },
                { "sapwell_take", "Набрати воду" },
                { "sapwell_empty", "Колодязь порожній" },
                { "sapwell_taken", "Набрано води: {0}" },
                { "item_sapstation_water", "Вода" },
                { "item_sapstation_water_desc", "Чиста вода з колодязя." }
            });
        }
    }
}

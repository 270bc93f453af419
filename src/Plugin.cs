/*
 * The code is the BepInEx and Jotunn entry point for a sap station mod. Awake binds the config
 * entries for production, feeding, upgrades, visuals, audio, food and hops, and lets the beer,
 * drunk and water features bind their own. It then applies Harmony patches, wires the SeedBed and
 * feature hooks, migrates outdated defaults and registers localization. Building the station is
 * deferred to AddStation, which runs once vanilla prefabs are available. The public static entries
 * are the shared state that other code reads, and they stay null until Awake binds them.
 */
using System;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace SapStationMod
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    // SeedBed — необов'язкова залежність: хміль додається в його грядку, якщо мод встановлено.
    [BepInDependency("blacks7ar.SeedBed", BepInDependency.DependencyFlags.SoftDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    public partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID is also the Harmony instance ID, so every patch this plugin applies is grouped
        /// under it.
        /// </summary>
        public const string PluginGUID = "com.telronex.sapstationmod";
        public const string PluginName = "SapStationMod";
        public const string PluginVersion = "1.0.0";
        public const string PrefabName = "piece_home_sapstation";

        /// <summary>
        /// The public statics are read from outside this class, so nothing may read them before
        /// Awake has bound them.
        /// </summary>
        public static ConfigEntry<float> SapSeconds;
        public static ConfigEntry<int> SapAmount;
        public static ConfigEntry<int> MaxStored;
        public static ConfigEntry<bool> DebugLog;
        static ConfigEntry<string> recipe;
        static ConfigEntry<string> modelPrefab;
        static ConfigEntry<bool> useCustomModel;
        static ConfigEntry<string> fruitPrefabs;

        // Покращення станції: рівні 2 і 3 збільшують вихід соку з однієї ягоди;
        // матеріали для покращення задаються в конфігу.
        public const int MaxLevel = 3;
        /// <summary>
        /// These values are bounded by yieldRange, and YieldForLevel also floors them at 0.1 when
        /// it reads them.
        /// </summary>
        public static ConfigEntry<float> Level1Yield;
        public static ConfigEntry<float> Level2Yield;
        public static ConfigEntry<float> Level3Yield;
        static ConfigEntry<string> level2Cost;
        static ConfigEntry<string> level3Cost;

        /// <summary>
        /// This is both the bound default for Building/Recipe and the value that MigrateConfig
        /// writes over a recognised old recipe.
        /// </summary>
        const string DefaultRecipe = "HelmetRootCrown:1, YggdrasilWood:60, Sap:100, Iron:40, Eitr:20, Carapace:15";

        // Хміль: рослина для пропашника, росте ~25–33 хв.
        // Продається у Відьми з боліт після перемоги над Матір'ю.
        public static ConfigEntry<bool> HopsEnabled;
        public static ConfigEntry<int> HopsPrice;
        public static ConfigEntry<int> HopsYield;
        public static ConfigEntry<float> HopsGrowMin;
        public static ConfigEntry<float> HopsGrowMax;
        public static ConfigEntry<string> HopsRequiredKey;
        public static ConfigEntry<bool> SeedBedIntegration;
        public static ConfigEntry<int> SeedBedSeedAmount;
        public static ConfigEntry<int> SeedBedProduced;

        // Нові страви з соком: Рагу з лозових ягід (казан 5 рівня, Попелясті землі)
        // та каша з брусниці (казан 6 рівня, Крижана північ).
        static ConfigEntry<bool> foodEnabled;
        static ConfigEntry<string> stewRecipe;
        static ConfigEntry<string> porridgeRecipe;

        // Годівля: станція з'їдає сировину (ягоди) за цикл; перелік префабів задається в конфігу.
        public static ConfigEntry<bool> RequireBerries;
        public static ConfigEntry<int> BerriesPerCycle;
        public static ConfigEntry<int> MaxBerries;
        public static ConfigEntry<string> BerryItems;

        public static ConfigEntry<bool> AnimateEnabled;
        public static ConfigEntry<bool> SoundEnabled;

        /// <summary>Вихід соку за одну ягоду на поточному рівні покращення.</summary>
        public static float YieldForLevel(int level)
        {
            // Any level of 3 or more uses Level3Yield. Exactly 2 uses Level2Yield. Every other
            // value, including 1, 0 and negative numbers, falls through to Level1Yield. For
            // example, level 5 returns Level3Yield, which is 1.0 by default.
            if (level >= 3) return Mathf.Max(0.1f, Level3Yield.Value);
            if (level == 2) return Mathf.Max(0.1f, Level2Yield.Value);
            return Mathf.Max(0.1f, Level1Yield.Value);
        }

        /// <summary>Матеріали покращення до вказаного рівня; порожньо, якщо недоступно.</summary>
        public static string UpgradeCost(int toLevel)
        {
            // Only target levels 2 and 3 have a cost. Any other value, such as 1 or 4 (above
            // MaxLevel), returns an empty string, which the summary treats as meaning the upgrade
            // is not available.
            if (toLevel == 2) return level2Cost.Value;
            if (toLevel == 3) return level3Cost.Value;
            return "";
        }

        void Awake()
        {
            // Config.Bind creates the entry with this default if it is absent; otherwise the
            // stored value from the config file wins. That is why MigrateConfig has to rewrite
            // stale defaults explicitly.
            SapSeconds = Config.Bind("Production", "SapSecondsPerCycle", 120f,
                "Раз на скільки секунд станція виробляє сік");
            SapAmount = Config.Bind("Production", "SapPerCycle", 1, "Скільки соку за цикл");
            MaxStored = Config.Bind("Production", "MaxStored", 50, "Максимум соку, який накопичується в станції");
            DebugLog = Config.Bind("Debug", "LogProduction", false, "Писати в лог виробництво та видачу соку (для перевірки)");
            recipe = Config.Bind("Building", "Recipe", DefaultRecipe, "Інгредієнти: Префаб:кількість, через кому");
            modelPrefab = Config.Bind("Visual", "ModelPrefab", "piece_sapcollector",
                "Префаб гри, чию модель використати (за замовчуванням ванільний видобувач соку)");
            useCustomModel = Config.Bind("Visual", "UseCustomModel", true,
                "Використовувати власну модель станції (інакше модель видобувача соку)");
            fruitPrefabs = Config.Bind("Visual", "FruitPrefabs", "Raspberry,Blueberries,Cloudberry",
                "Префаби ягід для трьох ящиків станції, через кому");

            RequireBerries = Config.Bind("Feeding", "RequireBerries", true,
                "Станція потребує ягід для виробництва (false: працює без них, як раніше)");
            BerriesPerCycle = Config.Bind("Feeding", "BerriesPerCycle", 1,
                "Скільки ягід витрачає один цикл виробництва");
            MaxBerries = Config.Bind("Feeding", "MaxBerries", 50, "Максимум ягід, які вміщає станція");
            BerryItems = Config.Bind("Feeding", "BerryItems", "Raspberry,Blueberries,Cloudberry",
                "Префаби предметів, які станція приймає як сировину, через кому");

            // One range object is shared by all three yield entries, so each stays within 0.1 to
            // 10.
            var yieldRange = new AcceptableValueRange<float>(0.1f, 10f);
            Level1Yield = Config.Bind("Upgrades", "Level1Yield", 0.5f,
                new ConfigDescription("Скільки соку дає 1 ягода на 1 рівні (0.5 = 50 ягід дають 25 соку)", yieldRange));
            Level2Yield = Config.Bind("Upgrades", "Level2Yield", 0.7f,
                new ConfigDescription("Скільки соку дає 1 ягода на 2 рівні (0.7 = 50 ягід дають 35 соку)", yieldRange));
            Level3Yield = Config.Bind("Upgrades", "Level3Yield", 1.0f,
                new ConfigDescription("Скільки соку дає 1 ягода на 3 рівні (1 = 50 ягід дають 50 соку)", yieldRange));
            level2Cost = Config.Bind("Upgrades", "Level2Cost", "Eitr:20, Carapace:10, Sap:50",
                "Матеріали для покращення до 2 рівня: Префаб:кількість, через кому");
            level3Cost = Config.Bind("Upgrades", "Level3Cost", "Eitr:50, Carapace:25, Sap:100",
                "Матеріали для покращення до 3 рівня: Префаб:кількість, через кому");

            AnimateEnabled = Config.Bind("Visual", "AnimatePress", true,
                "Анімація преса (вимкніть для слабких комп'ютерів)");

            SoundEnabled = Config.Bind("Audio", "Enabled", true,
                "Звуки станції: скрипіння преса, булькання, звук при збиранні");

            foodEnabled = Config.Bind("Food", "Enabled", true,
                "Додати дві нові страви з соком (для Попелястих земель і Крижаної півночі)");
            stewRecipe = Config.Bind("Food", "AshlandsStewRecipe", "Sap:4, Vineberry:3, Fiddleheadfern:2",
                "Рецепт рагу з лозових ягід у соку (казан 5 рівня): Префаб:кількість, через кому");
            porridgeRecipe = Config.Bind("Food", "DeepNorthPorridgeRecipe", "Sap:4, Lingonberry:3, Poteitr:2",
                "Рецепт каші з брусниці та соку (казан 6 рівня): Префаб:кількість, через кому");

            HopsEnabled = Config.Bind("Hops", "Enabled", true,
                "Додати хміль: рослину для пропашника та продаж у Відьми з боліт");
            HopsPrice = Config.Bind("Hops", "Price", 500,
                "Ціна хмелю у Відьми з боліт, монет (за 1 шт.)");
            HopsRequiredKey = Config.Bind("Hops", "RequiredGlobalKey", "defeated_dragon",
                "Глобальний ключ, після якого Відьма продає хміль (defeated_dragon = після Матері; порожньо = одразу)");
            HopsYield = Config.Bind("Hops", "Yield", 2,
                "Скільки хмелю дає одна доросла рослина (садимо 1)");
            HopsGrowMin = Config.Bind("Hops", "GrowTimeMin", 1500f, "Мінімальний час росту хмелю, секунд");
            HopsGrowMax = Config.Bind("Hops", "GrowTimeMax", 2000f, "Максимальний час росту хмелю, секунд");
            SeedBedIntegration = Config.Bind("Hops", "SeedBedIntegration", true,
                "Якщо встановлено мод SeedBed, підключити хміль до його грядки");
            SeedBedSeedAmount = Config.Bind("Hops", "SeedBedSeedAmount", 1,
                "SeedBed: скільки хмелю треба покласти в грядку (хміль дорогий, тому за замовчуванням 1)");
            SeedBedProduced = Config.Bind("Hops", "SeedBedProduced", 3,
                "SeedBed: скільки хмелю дає грядка за цю кількість");

            // The features bind their config here, before Harmony patches and Install run, so
            // their entries already exist when the hooks first read them.
            BeerFeature.BindConfig(Config);
            DrunkFeature.BindConfig(Config);
            WaterFeature.BindConfig(Config);

            // This single Harmony instance is reused by SetupSeedBed and both Install calls below.
            var harmony = new Harmony(PluginGUID);
            // Якщо патчі не встановилися, хміль не продаватиметься — продовжуємо без нього.
            try
            {
                // PatchAll applies every Harmony patch class in this assembly. If it throws, the
                // warning is logged and startup continues, so localization and the station are
                // still registered.
                harmony.PatchAll(typeof(Plugin).Assembly);
            }
            catch (Exception patchError)
            {
                Logger.LogWarning("Не вдалося встановити патч торговця (хміль не продаватиметься): " +
                                  patchError.Message);
            }
            // These calls sit outside the try block, so an exception from any of them leaves Awake
            // and skips migration, localization and the AddStation subscription.
            HopsFeature.SetupSeedBed(harmony);
            BeerFeature.Install(harmony);
            DrunkFeature.Install(harmony);

            // Migration must run after every Bind above, because it reads and writes recipe,
            // MaxBerries and both upgrade yields.
            MigrateConfig();
            AddLocalization();
            BeerFeature.AddLocalization();
            DrunkFeature.AddLocalization();
            WaterFeature.AddLocalization();
            // Only the subscription happens here. AddStation runs later, when Jotunn raises the
            // event once vanilla prefabs can be cloned.
            PrefabManager.OnVanillaPrefabsAvailable += AddStation;
        }

        // Дефолт змінено в новій версії: якщо конфіг ще зі старим (легким) рецептом — оновлюємо.
        // Свідомо змінений рецепт (інший текст) не чіпаємо.
        void MigrateConfig()
        {
            // The comparison is an exact string match. A recipe that differs from an old default
            // only by spacing or order is left unchanged.
            foreach (string oldDefault in new[]
                     {
                         "YggdrasilWood:20, Sap:10, Iron:10",
                         "YggdrasilWood:60, Sap:100, Iron:40, Eitr:20, Carapace:15"
                     })
            {
                if (recipe.Value == oldDefault) recipe.Value = DefaultRecipe;
            }

            // Місткість для ягід збільшено: старий дефолт 20 оновлюємо до 50,
            // свідомо змінений не чіпаємо.
            if (MaxBerries.Value == 20)
            {
                // Only exactly 20 is rewritten. For example, 30 stays 30, and a stored 50 is
                // unaffected.
                MaxBerries.Value = 50;
            }

            // Покращення 2/3: стару пару дефолтів (1.5/2.0) скидаємо до актуальних.
            if (Mathf.Approximately(Level2Yield.Value, 1.5f) && Mathf.Approximately(Level3Yield.Value, 2f))
            {
                // Both yields must match the old pair before either one is reset. If only
                // Level2Yield is 1.5 and Level3Yield is 1.8, nothing changes. Mathf.Approximately
                // absorbs rounding in float values read back from the config file.
                Level2Yield.Value = 0.7f;
                Level3Yield.Value = 1f;
            }
        }
    }
}

/*
 * Registers a placeable crafting station and its cauldron dishes, plus English and Ukrainian texts
 * for both. The station is a clone of the wooden chest with its Container stripped. It first tries
 * a custom model, then grafts a model found by FindModelPrefab, and otherwise keeps the chest
 * mesh. It gets a SapStation component and a hammer recipe read from config. The same pass
 * registers the hops, food, beer, drunk and water features, then detaches the method from the
 * vanilla-prefabs event so registration happens once.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    public partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Builds one cauldron dish by cloning basePrefab and overwriting its food values.
        /// stationLevel becomes the cauldron level the recipe needs. recipeText is config text
        /// turned into requirements by ParseRecipe.
        /// </summary>
        private void AddFood(string name, string basePrefab, string nameToken, string descToken,
            string recipeText, int stationLevel, float health, float stamina, float eitr, float regen, float duration, string iconData)
        {
            var customItem = new CustomItem(name, basePrefab, new ItemConfig
            {
                Name = nameToken,
                Description = descToken,
                CraftingStation = "piece_cauldron",
                MinStationLevel = stationLevel,
                Requirements = ParseRecipe(recipeText)
            });
            // An invalid item, for example when basePrefab does not exist, logs a warning and
            // returns before AddItem. Only this dish is skipped; the other still registers.
            if (!customItem.IsValid())
            {
                Logger.LogWarning("Не вдалося створити страву '" + name + "' (базовий префаб '" + basePrefab + "')");
                return;
            }

            // The shared item data holds the food stats read by the game, so these writes replace
            // whatever the base dish had. For the stew the values are 70 health, 25 stamina, 45
            // eitr, regen 5 and burn time 1800.
            var shared = customItem.ItemDrop.m_itemData.m_shared;
            shared.m_food = health;
            shared.m_foodStamina = stamina;
            shared.m_foodEitr = eitr;
            shared.m_foodRegen = regen;
            shared.m_foodBurnTime = duration;
            Sprite icon = StationIcons.Create(iconData, name + "_icon");
            // The icon list is replaced only when Create returns a sprite. Otherwise the clone
            // keeps the base prefab's icons.
            if (icon != null) shared.m_icons = new Sprite[] { icon };

            // The item is added only after its stats and icon are set, so the registered item
            // carries the new values.
            ItemManager.Instance.AddItem(customItem);
        }

        // Дві страви з соком: рагу (казан 5 рівня) і каша (казан 6 рівня).
        private void AddFoods()
        {
            // With foodEnabled off, neither dish is created and no recipe exists for them.
            if (!foodEnabled.Value) return;
            AddFood("SapStationStew", "YggdrasilPorridge", "$item_sapstation_stew", "$item_sapstation_stew_desc",
                stewRecipe.Value, 5, 70f, 25f, 45f, 5f, 1800f, StationIcons.Blank);
            AddFood("SapStationPorridge", "YggdrasilPorridge", "$item_sapstation_porridge", "$item_sapstation_porridge_desc",
                porridgeRecipe.Value, 6, 85f, 30f, 55f, 6f, 2100f, StationIcons.Blank);
        }
        private void AddStation()
        {
            // The renderers and colliders are collected once, including inactive children, before
            // any model change. Both model paths receive these same arrays.
            GameObject clone = PrefabManager.Instance.CreateClonedPrefab(PrefabName, "piece_chest_wood");
            Renderer[] renderers = clone.GetComponentsInChildren<Renderer>(true);
            Collider[] colliders = clone.GetComponentsInChildren<Collider>(true);

            // Вона не скриня: прибираємо Container, що лишився від клонованої скрині.
            Container leftoverContainer = clone.GetComponent<Container>();
            if (leftoverContainer != null)
            {
                // DestroyImmediate removes the component at once instead of at the end of the
                // frame, so the prefab never reaches PieceManager with a chest Container on it.
                UnityEngine.Object.DestroyImmediate(leftoverContainer);
            }

            // The model lookup is done once and may be null. The custom-model path still receives
            // it, and the fallback checks it.
            GameObject model = FindModelPrefab();
            bool done = false;

            // Власна модель станції, якщо її увімкнено в налаштуваннях.
            if (useCustomModel.Value)
            {
                // An exception from the custom model is logged and leaves done false, so the graft
                // fallback below still runs.
                try
                {
                    done = ApplyCustomModel(clone, model, renderers, colliders);
                }
                catch (Exception exception)
                {
                    Logger.LogError("Не вдалося створити власну модель: " + exception);
                }
            }

            // Резервний варіант: модель видобувача соку гри.
            if (!done)
            {
                // The result is one of three looks: the custom model, the grafted model, or the
                // untouched chest mesh when both fail or no model is found.
                if (model != null)
                {
                    try
                    {
                        GraftModel(clone, model, renderers, colliders);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError("Не вдалося перенести модель видобувача, лишається скриня: " + exception);
                    }
                }
                else
                {
                    Logger.LogWarning("Модель видобувача соку не знайдено, лишається скриня.");
                }
            }

            // SapStation is added whichever model was used, so the station's behaviour does not
            // depend on its look.
            clone.AddComponent<SapStation>();

            PieceConfig pieceConfig = new PieceConfig();
            pieceConfig.Name = "$sapstation_name";
            pieceConfig.Description = "$sapstation_desc";
            pieceConfig.PieceTable = "Hammer";
            pieceConfig.Category = "Crafting";
            // Building the piece with the hammer requires an artisan table nearby. The cost comes
            // from the recipe config value.
            pieceConfig.CraftingStation = CraftingStations.ArtisanTable;
            pieceConfig.Requirements = ParseRecipe(recipe.Value);

            PieceManager.Instance.AddPiece(new CustomPiece(clone, false, pieceConfig));

            // The extra features register inside this handler, so they run at the same point as
            // the station and only once.
            HopsFeature.Register();
            AddFoods();
            BeerFeature.Register();
            DrunkFeature.Register();
            WaterFeature.Register();

            // The handler removes itself from OnVanillaPrefabsAvailable. Without this, a later
            // raise of the event would clone and register the piece again.
            PrefabManager.OnVanillaPrefabsAvailable -= AddStation;
        }

        /// <summary>
        /// Keys are written without the leading $ used in the item and piece configs. Entries with
        /// {0} are format strings whose values are filled in where the messages are shown.
        /// </summary>
        private void AddLocalization()
        {
            CustomLocalization localization = LocalizationManager.Instance.GetLocalization();
            string language = "English";
            // AddTranslation takes the language by ref, which is why it is passed through a local
            // variable.
            localization.AddTranslation(ref language, new Dictionary<string, string>
            {
                {"sapstation_name", "Home Sap Station"},
                {"sapstation_desc", "Turns berries into sap. Shift+E adds berries, E collects the sap. Can be upgraded for a better yield."},
                {"sapstation_stored", "Sap"},
                {"item_sapstation_hops", "Hops"},
                {"item_sapstation_hops_desc", "Fragrant green cones used for brewing. Plant it with a cultivator: one plant gives more hops."},
                {"piece_sapstation_hops", "Hops"},
                {"piece_sapstation_hops_desc", "Plant hops on cultivated ground. It grows into a vine that gives more hops."},
                {"item_sapstation_stew", "Vineberry Sap Stew"},
                {"item_sapstation_stew_desc", "Sweet, sticky and a little smoky. Yggdrasil sap tames the heat of the ashes."},
                {"item_sapstation_porridge", "Lingonberry Sap Porridge"},
                {"item_sapstation_porridge_desc", "Warm and tart-sweet. Keeps the cold of the Deep North at bay."},
                {"sapstation_level", "Level"},
                {"sapstation_upgrade", "Upgrade to level"},
                {"sapstation_upgradeuse", "(use a material from the hotbar on the station)"},
                {"sapstation_upgraded", "Station upgraded to level {0}"},
                {"sapstation_missing", "Not enough materials: {0}"},
                {"sapstation_maxlevel", "The station is at the maximum level"},
                {"sapstation_berries", "Berries"},
                {"sapstation_addberries", "Add berries"},
                {"sapstation_needberries", "Needs berries to work"},
                {"sapstation_berriesadded", "Added berries: {0}"},
                {"sapstation_noberries", "You have no berries"},
                {"sapstation_berriesfull", "Berry storage is full"},
                {"sapstation_collect", "Collect sap"},
                {"sapstation_empty", "The station has not produced anything yet"},
                {"sapstation_collected", "Collected sap: {0}"},
                {"sapstation_noitem", "Sap item not found"},
                {"sapstation_error", "Station error, see the BepInEx log"}
            });
            // The Ukrainian table reuses every key of the English table, so both languages resolve
            // the same tokens.
            language = "Ukrainian";
            localization.AddTranslation(ref language, new Dictionary<string, string>
            {
                {"sapstation_name", "Домашня станція соку"},
                {"sapstation_desc", "Перетворює ягоди на сік. Shift+E додає ягоди, E забирає сік. Можна покращувати для більшого виходу."},
                {"sapstation_stored", "Сік"},
                {"item_sapstation_hops", "Хміль"},
                {"item_sapstation_hops_desc", "Ароматні зелені шишки для пивоваріння. Садіть пропашником: одна рослина дає більше хмелю."},
                {"piece_sapstation_hops", "Хміль"},
                {"piece_sapstation_hops_desc", "Висаджується на оброблений ґрунт. Виростає в ліану, що дає більше хмелю."},
                {"item_sapstation_stew", "Рагу з лозових ягід у соку"},
                {"item_sapstation_stew_desc", "Солодке, липке й трохи димне. Сік Іггдрасіля вгамовує жар попелища."},
                {"item_sapstation_porridge", "Каша з брусниці та соку"},
                {"item_sapstation_porridge_desc", "Тепла, кисло-солодка. Відганяє холод далекої півночі."},
                {"sapstation_level", "Рівень"},
                {"sapstation_upgrade", "Покращення до рівня"},
                {"sapstation_upgradeuse", "(використайте матеріал з панелі швидкого доступу на станції)"},
                {"sapstation_upgraded", "Станцію покращено до рівня {0}"},
                {"sapstation_missing", "Бракує матеріалів: {0}"},
                {"sapstation_maxlevel", "Станція має максимальний рівень"},
                {"sapstation_berries", "Ягоди"},
                {"sapstation_addberries", "Додати ягоди"},
                {"sapstation_needberries", "Потрібні ягоди для роботи"},
                {"sapstation_berriesadded", "Додано ягід: {0}"},
                {"sapstation_noberries", "У вас немає ягід"},
                {"sapstation_berriesfull", "Сховище ягід повне"},
                {"sapstation_collect", "Забрати сік"},
                {"sapstation_empty", "Станція ще нічого не накопичила"},
                {"sapstation_collected", "Забрано соку: {0}"},
                {"sapstation_noitem", "Не знайдено предмет Sap"},
                {"sapstation_error", "Помилка станції, дивись BepInEx лог"}
            });
        }
    }
}

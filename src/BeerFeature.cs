/*
 * Adds four beers to the game through Jotunn, each made of a brewable base item and a drinkable
 * beer item. BindConfig binds the settings and fills Defs with each beer's ids, recipe, label
 * colour and stat setter. Install patches Player.GetBodyArmor so the armor bonus of every active
 * SE_BeerStats is added. Register clones vanilla mead bases and meads into base and beer items,
 * gives each beer its own status effect, and adds base-to-beer conversions to the fermenter.
 * BindConfig must run before Install and Register, which return early while Enabled is null or
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace SapStationMod
{
    /// <summary>
    /// Пиво: основа готується на станції, бродіння в бочці дає пиво.
    /// Кожне пиво дає тимчасовий ефект, стаут додатково дає броню.
    /// </summary>
    internal static class BeerFeature
    {
        /// <summary>
        /// Written into StatusEffect.m_category by MakeEffect, through reflection, only when that
        /// field exists and is a string.
        /// </summary>
        private const string EffectCategory = "SapStationBeer";

        /// <summary>
        /// These entries stay null until BindConfig runs, which is why Install and Register check
        /// Enabled for null before reading it.
        /// </summary>
        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<int> BeersPerBase;
        public static ConfigEntry<float> Duration;
        public static ConfigEntry<string> BaseStation;

        /// <summary>
        /// Lookup cache for ActiveEffects. It is filled once from the type of the first SEMan
        /// passed in, and every later call reuses it.
        /// </summary>
        private static MethodInfo getEffects;
        private static FieldInfo effectsField;
        private static bool effectsResolved;
        /// <summary>
        /// Ensures Set lists the float fields of SE_Stats only once, however many bonuses fail to
        /// find their field.
        /// </summary>
        private static bool fieldsLogged;

        /// <summary>
        /// One beer: the ids and localization tokens of both the base and the beer, the base recipe
        /// setting, icon names, model builders and the stat setter applied to its status effect.
        /// </summary>
        private sealed class BeerDef
        {
            public string BaseId, BeerId;
            public string BaseName, BaseDesc, BeerName, BeerDesc;
            public ConfigEntry<string> Recipe;
            public string BaseIcon, BeerIcon;
            public Action<Transform, BeerMaterials> BeerModel, BaseModel;
            public Action<SE_BeerStats> Effects;
        }

        /// <summary>
        /// Register and CreateBeer/CreateBase read this list. It is cleared and refilled on every
        /// BindConfig call.
        /// </summary>
        private static readonly List<BeerDef> Defs = new List<BeerDef>();

        public static void BindConfig(ConfigFile config)
        {
            Enabled = config.Bind("Beer", "Enabled", true,
                "Додати пиво: чотири основи на станції для медовухи та бродіння в бочці");
            BeersPerBase = config.Bind("Beer", "BeersPerBase", 6, "Скільки пива дає одна основа після бродіння");
            // Values below 10 are raised to 10 in MakeEffect, so 5 gives 10 and 600 stays 600.
            Duration = config.Bind("Beer", "Duration", 600f, "Тривалість ефекту пива, секунд (щонайменше 10)");
            BaseStation = config.Bind("Beer", "BaseStation", "piece_MeadCauldron",
                "Префаб станції, де готуються основи (якщо її немає — звичайний казан piece_cauldron)");

            // Повторне зчитування налаштувань не подвоює перелік.
            Defs.Clear();
            // Each Set call names one SE_Stats field. If the game lacks it, that bonus is skipped
            // with a warning and the beer keeps its other bonus.
            AddDef("pale", "Pale", config.Bind("Beer", "PaleRecipe", "Hops:1, Barley:10, SapStationWater:5",
                "Рецепт основи Світлого елю Одіна: Префаб:кількість, через кому"), m => m.TagGold, e =>
            {
                Set(e, 0.1f, "m_speedModifier");
                Set(e, 1.25f, "m_staminaRegenMultiplier");
            });
            AddDef("imperial", "Imperial", config.Bind("Beer", "ImperialRecipe", "Hops:1, Barley:10, Eitr:5, SapStationWater:5",
                "Рецепт основи Ейтрівського Імперського елю: Префаб:кількість, через кому"), m => m.TagPurple, e =>
            {
                Set(e, 1.5f, "m_eitrRegenMultiplier");
                Set(e, 1.15f, "m_staminaRegenMultiplier");
            });
            AddDef("vintage", "Vintage", config.Bind("Beer", "VintageRecipe", "Hops:1, Barley:10, Sap:10, SapStationWater:5",
                "Рецепт основи Охтирського Марочного: Префаб:кількість, через кому"), m => m.TagAmber, e =>
            {
                Set(e, -0.2f, "m_attackStaminaUseModifier");
                Set(e, 1.2f, "m_healthRegenMultiplier");
            });
            AddDef("stout", "Stout", config.Bind("Beer", "StoutRecipe", "Hops:1, Barley:10, Coal:5, SapStationWater:5",
                "Рецепт основи Стауту «Залізний Кулак»: Префаб:кількість, через кому"), m => m.TagDark, e =>
            {
                Set(e, 100f, "m_addMaxCarryWeight");
                // The armor bonus is a field of SE_BeerStats itself, not of SE_Stats, so it is set
                // directly and only counts through ArmorPostfix.
                e.m_armorBonus = 10f;
            });
        }

        // Токени назв і описів — $item_beerbase_<key> / $item_beer_<key>; модель несе колір етикетки пива.
        private static void AddDef(string key, string id, ConfigEntry<string> recipe,
            Func<BeerMaterials, Material> tag, Action<SE_BeerStats> effects)
        {
            // For key "pale" and id "Pale" this gives BaseId "SapStationBeerBasePale", BeerId
            // "SapStationBeerPale" and BeerName "$item_beer_pale". The tag selector runs only when
            // a model is built in Register, against the materials made there.
            Defs.Add(new BeerDef
            {
                BaseId = "SapStationBeerBase" + id, BeerId = "SapStationBeer" + id,
                BaseName = "$item_beerbase_" + key, BaseDesc = "$item_beerbase_" + key + "_desc",
                BeerName = "$item_beer_" + key, BeerDesc = "$item_beer_" + key + "_desc",
                Recipe = recipe,
                BaseIcon = StationIcons.Blank, BeerIcon = StationIcons.Blank,
                BeerModel = (t, m) => BeerModels.Bottle(t, m, tag(m)),
                BaseModel = (t, m) => BeerModels.Jug(t, m, tag(m)),
                Effects = effects
            });
        }

        public static void Install(Harmony harmony)
        {
            // With the feature off, no patch is applied, so no beer ever adds armor.
            if (Enabled == null || !Enabled.Value) return;

            // SE_Stats не знає про броню, тож бонус пива додається до результату Player.GetBodyArmor.
            try
            {
                // AccessTools.Method returns null when the method is missing. In that case the
                // other beer bonuses still work and only the stout armor is lost.
                var armor = AccessTools.Method(typeof(Player), "GetBodyArmor");
                if (armor != null)
                    harmony.Patch(armor, postfix: new HarmonyMethod(typeof(BeerFeature), nameof(ArmorPostfix)));
                else
                    Jotunn.Logger.LogWarning("Пиво: не знайдено Player.GetBodyArmor, стаут не даватиме броню.");
            }
            catch (Exception ex)
            {
                // A failure while patching is logged as a warning instead of propagating out of
                // Install.
                Jotunn.Logger.LogWarning("Пиво: не вдалося встановити патчі: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the status effects held by seman. It prefers a GetStatusEffects method, falls
        /// back to the m_statusEffects field, and returns null when neither exists.
        /// </summary>
        internal static IEnumerable ActiveEffects(object seman)
        {
            // якщо GetStatusEffects нема — беремо список напряму
            if (!effectsResolved)
            {
                // The flag is set before the lookup, so a failed lookup is not repeated on every
                // armor calculation.
                effectsResolved = true;
                getEffects = AccessTools.Method(seman.GetType(), "GetStatusEffects");
                if (getEffects == null)
                    effectsField = AccessTools.Field(seman.GetType(), "m_statusEffects");
            }
            // The "as" cast yields null if the returned value is not enumerable, and callers treat
            // that as having no effects.
            if (getEffects != null) return getEffects.Invoke(seman, null) as IEnumerable;
            if (effectsField != null) return effectsField.GetValue(seman) as IEnumerable;
            return null;
        }

        /// <summary>
        /// Harmony postfix: __result already holds the game's armor value, and each active
        /// SE_BeerStats adds its m_armorBonus. For example, 20 base armor with the stout active
        /// gives 20 + 10 = 30. Any exception is swallowed, so this can never break the armor
        /// calculation.
        /// </summary>
        private static void ArmorPostfix(Player __instance, ref float __result)
        {
            try
            {
                var seman = __instance.GetSEMan();
                if (seman == null) return;
                var effects = ActiveEffects(seman);
                if (effects == null) return;
                foreach (var e in effects)
                {
                    var beer = e as SE_BeerStats;
                    if (beer != null)
                        __result += beer.m_armorBonus;
                }
            }
            catch (Exception) { }
        }

        // ------------------------------------------------------------------

        public static void Register()
        {
            if (Enabled == null || !Enabled.Value) return;

            try
            {
                // The chest's wood material is the base for all beer and base model materials.
                // Without it no item is created.
                var chest = PrefabManager.Instance.GetPrefab("piece_chest_wood");
                var woodMat = chest != null ? FindWood(chest) : null;
                if (woodMat == null)
                {
                    Jotunn.Logger.LogWarning("Пиво: не знайдено базовий матеріал, пиво пропущено.");
                    return;
                }

                // The first vanilla template that exists is chosen. Bases are cloned from a mead
                // base and beers from a finished mead, so both keep the behaviour of their vanilla
                // kind.
                var baseName = FirstExisting("MeadBaseStaminaMinor", "MeadBaseHealthMinor", "MeadBaseTasty");
                var beerName = FirstExisting("MeadStaminaMinor", "MeadHealthMinor", "MeadTasty");
                if (baseName == null || beerName == null)
                {
                    Jotunn.Logger.LogWarning("Пиво: не знайдено ванільні основи/медовуху як шаблон, пиво пропущено.");
                    return;
                }

                var mats = BeerModels.Materials(woodMat);
                var station = ResolveStation();
                // Holds (base, beer) pairs for fermentation. A def enters it only when both items
                // were created, so if only one succeeds that item is still registered but gets no
                // conversion.
                var pairs = new List<KeyValuePair<ItemDrop, ItemDrop>>();

                foreach (var def in Defs)
                {
                    var beer = CreateBeer(def, beerName, mats);
                    var beerBase = CreateBase(def, baseName, mats, station);
                    if (beer != null && beerBase != null)
                        pairs.Add(new KeyValuePair<ItemDrop, ItemDrop>(beerBase, beer));
                }

                // Runs after the loop so every surviving pair goes into a single pass over the
                // fermenter.
                AddFermenterConversions(pairs);
                Jotunn.Logger.LogInfo($"Пиво додано: {pairs.Count} видів, основи в «{station}», бродіння в бочці");
            }
            catch (Exception ex)
            {
                // An exception here stops the remaining defs, while items already added to
                // ItemManager stay registered.
                Jotunn.Logger.LogError($"Не вдалося додати пиво: {ex}");
            }
        }

        /// <summary>
        /// Trims the configured prefab name. An empty, whitespace-only or unknown name falls back
        /// to piece_cauldron and logs a warning.
        /// </summary>
        private static string ResolveStation()
        {
            var wanted = BaseStation.Value.Trim();
            if (wanted.Length > 0 && PrefabManager.Instance.GetPrefab(wanted) != null)
                return wanted;
            Jotunn.Logger.LogWarning($"Пиво: станцію '{wanted}' не знайдено, основи готуватимуться у звичайному казані (piece_cauldron).");
            return "piece_cauldron";
        }

        /// <summary>
        /// Returns the first name with a registered prefab, or null when none exists.
        /// </summary>
        private static string FirstExisting(params string[] names)
        {
            foreach (var n in names)
                if (PrefabManager.Instance.GetPrefab(n) != null) return n;
            return null;
        }

        /// <summary>
        /// Searches every renderer, including inactive ones. The first material whose name contains
        /// "wood" (any case) wins at once. Otherwise the first non-null material with a _Color
        /// property is used, and null is returned when neither is found.
        /// </summary>
        internal static Material FindWood(GameObject chest)
        {
            Material fallback = null;
            foreach (var r in chest.GetComponentsInChildren<Renderer>(true))
            foreach (var m in r.sharedMaterials)
            {
                if (m == null) continue;
                if (m.name.IndexOf("wood", StringComparison.OrdinalIgnoreCase) >= 0)
                    return m;
                if (fallback == null && m.HasProperty("_Color"))
                    fallback = m;
            }
            return fallback;
        }

        /// <summary>
        /// Removes the cloned template's renderers, mesh filters and LOD groups so only the custom
        /// model is drawn. It must run before NewRoot adds that model, because it also covers
        /// children and would destroy the new model's renderers too.
        /// </summary>
        internal static void StripVisuals(GameObject go)
        {
            foreach (var r in go.GetComponentsInChildren<MeshRenderer>(true)) UnityEngine.Object.DestroyImmediate(r);
            foreach (var r in go.GetComponentsInChildren<SkinnedMeshRenderer>(true)) UnityEngine.Object.DestroyImmediate(r);
            foreach (var f in go.GetComponentsInChildren<MeshFilter>(true)) UnityEngine.Object.DestroyImmediate(f);
            foreach (var l in go.GetComponentsInChildren<LODGroup>(true)) UnityEngine.Object.DestroyImmediate(l);
        }

        /// <summary>
        /// Because worldPositionStays is false, the new child keeps a zero local offset under the
        /// item. Copying the parent's layer puts the model on the same layer as the item.
        /// </summary>
        internal static Transform NewRoot(GameObject parent, string name)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent.transform, false);
            t.gameObject.layer = parent.layer;
            return t;
        }

        /// <summary>
        /// Заповнює перше наявне числове поле SE_Stats з переліку назв.
        /// </summary>
        internal static void Set(object effect, float value, params string[] names)
        {
            foreach (var n in names)
            {
                var fld = typeof(SE_Stats).GetField(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (fld != null && fld.FieldType == typeof(float))
                {
                    fld.SetValue(effect, value);
                    return;
                }
            }
            // When no name matches, the bonus is dropped rather than failing the whole beer.
            Jotunn.Logger.LogWarning("Пиво: у SE_Stats немає поля " + string.Join(" / ", names) + ", цей бонус пропущено.");
            if (!fieldsLogged)
            {
                fieldsLogged = true;
                var all = new List<string>();
                // Collects every instance float field of SE_Stats, public or not, so the log shows
                // which names this game build accepts.
                foreach (var f in typeof(SE_Stats).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.FieldType == typeof(float)) all.Add(f.Name);
                Jotunn.Logger.LogInfo("Числові поля SE_Stats: " + string.Join(", ", all.ToArray()));
            }
        }

        /// <summary>
        /// Builds and registers the beer's status effect. Its name, tooltip and duration are set
        /// first, then the def's stat setter fills the bonuses.
        /// </summary>
        private static SE_BeerStats MakeEffect(BeerDef d, Sprite icon)
        {
            var eff = ScriptableObject.CreateInstance<SE_BeerStats>();
            eff.name = "SE_" + d.BeerId;
            eff.m_name = d.BeerName;
            eff.m_tooltip = d.BeerDesc;
            eff.m_ttl = Mathf.Max(10f, Duration.Value);
            if (icon != null) eff.m_icon = icon;
            var cat = typeof(StatusEffect).GetField("m_category", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Tags the effect with EffectCategory when m_category exists as a string field.
            if (cat != null && cat.FieldType == typeof(string)) cat.SetValue(eff, EffectCategory);

            d.Effects(eff);   // заповнити бонуси

            // The effect is registered before CreateBeer assigns it to the item, so the item's
            // consume effect is already known to ItemManager.
            ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(eff, fixReference: false));
            return eff;
        }

        /// <summary>
        /// Returns null without registering anything if the template cannot be cloned.
        /// </summary>
        private static ItemDrop CreateBeer(BeerDef d, string templateName, BeerMaterials mats)
        {
            var custom = new CustomItem(d.BeerId, templateName);
            if (!custom.IsValid())
            {
                Jotunn.Logger.LogWarning($"Пиво: не вдалося створити '{d.BeerId}' на основі '{templateName}'.");
                return null;
            }

            var prefab = custom.ItemPrefab;
            var shared = custom.ItemDrop.m_itemData.m_shared;
            var icon = StationIcons.Create(d.BeerIcon, d.BeerId + "_icon");

            // The beer's status effect reuses the beer icon, when one was created.
            var eff = MakeEffect(d, icon);
            shared.m_name = d.BeerName;
            shared.m_description = d.BeerDesc;
            shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
            // Clears the food values copied from the mead template, so drinking gives only the
            // beer's status effect.
            shared.m_food = 0f;
            shared.m_foodStamina = 0f;
            shared.m_foodEitr = 0f;
            shared.m_foodBurnTime = 0f;
            shared.m_foodRegen = 0f;
            shared.m_consumeStatusEffect = eff;
            shared.m_weight = 0.5f;
            shared.m_maxStackSize = 10;
            if (icon != null) shared.m_icons = new[] { icon };

            StripVisuals(prefab);
            // The model goes under a fresh child root after stripping, with the label material
            // chosen by the def's tag.
            d.BeerModel(NewRoot(prefab, "BeerModel"), mats);

            ItemManager.Instance.AddItem(custom);
            return custom.ItemDrop;
        }

        /// <summary>
        /// Builds the base as a craftable item at the given station, level 1, with requirements
        /// parsed from the current recipe setting.
        /// </summary>
        private static ItemDrop CreateBase(BeerDef d, string templateName, BeerMaterials mats, string station)
        {
            var cfg = new ItemConfig
            {
                Name = d.BaseName,
                Description = d.BaseDesc,
                CraftingStation = station,
                MinStationLevel = 1,
                Requirements = ParseRecipe(d.Recipe.Value)
            };

            var custom = new CustomItem(d.BaseId, templateName, cfg);
            if (!custom.IsValid())
            {
                Jotunn.Logger.LogWarning($"Пиво: не вдалося створити основу '{d.BaseId}' на основі '{templateName}'.");
                return null;
            }

            var prefab = custom.ItemPrefab;
            var shared = custom.ItemDrop.m_itemData.m_shared;
            var icon = StationIcons.Create(d.BaseIcon, d.BaseId + "_icon");

            // Removes the consume effect copied from the mead base template, so the base does
            // nothing when used and only matters as fermenter input.
            shared.m_consumeStatusEffect = null;
            shared.m_food = 0f;
            shared.m_foodStamina = 0f;
            shared.m_foodEitr = 0f;
            shared.m_foodBurnTime = 0f;
            shared.m_foodRegen = 0f;
            shared.m_weight = 1f;
            shared.m_maxStackSize = 10;
            if (icon != null) shared.m_icons = new[] { icon };

            StripVisuals(prefab);
            d.BaseModel(NewRoot(prefab, "BeerModel"), mats);

            ItemManager.Instance.AddItem(custom);
            return custom.ItemDrop;
        }

        /// <summary>
        /// Appends one conversion per pair to the fermenter prefab's list, without checking for
        /// existing entries.
        /// </summary>
        private static void AddFermenterConversions(List<KeyValuePair<ItemDrop, ItemDrop>> pairs)
        {
            var fermenter = PrefabManager.Instance.GetPrefab("fermenter");
            var fer = fermenter != null ? fermenter.GetComponent<Fermenter>() : null;
            if (fer == null)
            {
                Jotunn.Logger.LogWarning("Пиво: не знайдено бродильну бочку (fermenter), основи не бродитимуть.");
                return;
            }
            foreach (var p in pairs)
                fer.m_conversion.Add(new Fermenter.ItemConversion
                {
                    m_from = p.Key,
                    m_to = p.Value,
                    m_producedItems = Mathf.Max(1, BeersPerBase.Value)
                });
        }

        /// <summary>
        /// Turns text such as "Hops:1, Barley:10" into two requirements: Hops ×1 and Barley ×10.
        /// Empty segments from extra commas are dropped. Entries without exactly one colon, or with
        /// an amount that is not a positive integer, are logged and skipped, and empty text gives
        /// an empty array.
        /// </summary>
        internal static RequirementConfig[] ParseRecipe(string text)
        {
            var list = new List<RequirementConfig>();
            foreach (var part in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = part.Trim().Split(':');
                if (kv.Length == 2 && int.TryParse(kv[1].Trim(), out var amount) && amount > 0)
                    list.Add(new RequirementConfig(kv[0].Trim(), amount, 0, true));
                else
                    Jotunn.Logger.LogWarning($"Пиво: невірний запис рецепта '{part}'");
            }
            return list.ToArray();
        }

        // ------------------------------------------------------------------

        public static void AddLocalization()
        {
            var loc = LocalizationManager.Instance.GetLocalization();
            string lang = "English";

            loc.AddTranslation(ref lang, new Dictionary<string, string>
            {
                { "beer_tt_armor", "Armor" },
                { "item_beerbase_pale", "Odin's Pale Ale Base" }, { "item_beerbase_pale_desc", "Golden unfermented wort. Let it ferment in a fermenter. Brewed at the Mead Ladle." },
                { "item_beer_pale", "Odin's Pale Ale" }, { "item_beer_pale_desc", "A light golden ale blessed by the Allfather. Swift legs and tireless lungs." },
                { "item_beerbase_imperial", "Eitr Imperial Ale Base" }, { "item_beerbase_imperial_desc", "Violet wort that hums with eitr. Let it ferment in a fermenter. Brewed at the Mead Ladle." },
                { "item_beer_imperial", "Eitr Imperial Ale" }, { "item_beer_imperial_desc", "A strong ale infused with refined eitr. Magic flows and the legs do not tire." },
                { "item_beerbase_vintage", "Okhtyrka Vintage Base" }, { "item_beerbase_vintage_desc", "Amber wort sweetened with Yggdrasil sap. Let it ferment in a fermenter. Brewed at the Mead Ladle." },
                { "item_beer_vintage", "Okhtyrka Vintage" }, { "item_beer_vintage_desc", "A rare vintage ale sweetened with sap. Light swings and a warm glow in the veins." },
                { "item_beerbase_stout", "Ironfist Stout Base" }, { "item_beerbase_stout_desc", "Thick black wort. Let it ferment in a fermenter. Brewed at the Mead Ladle." },
                { "item_beer_stout", "Ironfist Stout" }, { "item_beer_stout_desc", "A heavy black stout for the stubborn. You carry more and take less." }
            });

            // The language name is passed by ref, so the same variable is reassigned before the
            // second table.
            lang = "Ukrainian";
            loc.AddTranslation(ref lang, new Dictionary<string, string>
            {
                { "beer_tt_armor", "Броня" },
                { "item_beerbase_pale", "Основа Світлого елю Одіна" }, { "item_beerbase_pale_desc", "Золотисте несброджене сусло. Дайте йому перебродити в бочці. Готується в казані для медовухи." },
                { "item_beer_pale", "Світлий Ель Одіна" }, { "item_beer_pale_desc", "Легкий золотий ель, благословенний Всеотцем. Швидкі ноги й невтомні груди." },
                { "item_beerbase_imperial", "Основа Ейтрівського Імперського елю" }, { "item_beerbase_imperial_desc", "Фіолетове сусло, що гуде від ейтру. Дайте йому перебродити в бочці. Готується в казані для медовухи." },
                { "item_beer_imperial", "Ейтрівський Імперський Ель" }, { "item_beer_imperial_desc", "Міцний ель, настояний на рафінованому ейтрі. Магія тече, а ноги не втомлюються." },
                { "item_beerbase_vintage", "Основа Охтирського Марочного" }, { "item_beerbase_vintage_desc", "Бурштинове сусло, підсолоджене соком Іггдрасіля. Дайте йому перебродити в бочці. Готується в казані для медовухи." },
                { "item_beer_vintage", "Охтирське Марочне" }, { "item_beer_vintage_desc", "Рідкісне марочне, підсолоджене соком. Легкі удари й тепло в жилах." },
                { "item_beerbase_stout", "Основа Стауту «Залізний Кулак»" }, { "item_beerbase_stout_desc", "Густе чорне сусло. Дайте йому перебродити в бочці. Готується в казані для медовухи." },
                { "item_beer_stout", "Стаут «Залізний Кулак»" }, { "item_beer_stout_desc", "Важкий чорний стаут для впертих. Ви несете більше й отримуєте менше." }
            });
        }
    }
}

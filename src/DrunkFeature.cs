/*
 * Adds three timed status effects tied to drinking beer, together with the game patches that apply
 * them. BindConfig must run first; Register and Install both do nothing while Enabled is unbound
 * or false. Register builds the drunk, hangover and company effects once and keeps them in static
 * fields, and Install hooks Player.ConsumeItem, Character.Damage and Player.Update. Drinking a
 * beer adds the drunk effect, plus the company effect when another player is near, and each hit is
 * scaled by the target's drunk effect and the attacker's company effect. Every local-player Update
 * sets the camera blur from the drunk time left and adds the hangover on the frame the drunk
 * effect ends, which it detects with the static wasDrunk flag.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace SapStationMod
{
    /// <summary>
    /// Сп'яніння: випите пиво робить гравця п'яним (менше шкоди, розмитий погляд),
    /// потім настає похмілля; пиво поруч з іншим гравцем дає компанію (більше шкоди).
    /// </summary>
    internal static class DrunkFeature
    {
        /// <summary>
        /// Null until BindConfig runs, and both Register and Install treat null as disabled.
        /// </summary>
        public static ConfigEntry<bool> Enabled;
        /// <summary>
        /// DamagePrefix clamps this to 0..1, so 0.25 multiplies damage taken by 0.75, and any value
        /// above 1 cancels the damage entirely.
        /// </summary>
        public static ConfigEntry<float> DamageResist;
        /// <summary>
        /// This value is not clamped. 0.15 multiplies the attacker's hits by 1.15, while a negative
        /// value weakens them.
        /// </summary>
        public static ConfigEntry<float> CompanyDamage;
        /// <summary>
        /// Register reads this once as the hangover's ttl, so later changes only take effect on the
        /// next Register.
        /// </summary>
        public static ConfigEntry<float> HangoverDuration;
        public static ConfigEntry<float> CompanyRange;

        /// <summary>
        /// These are the single effect instances the patches add to players. ConsumePostfix does
        /// nothing while drunk is still null.
        /// </summary>
        private static SE_Drunk drunk;
        private static SE_Hangover hangover;
        private static SE_Company company;
        /// <summary>
        /// Records whether the local player had the drunk effect on the previous Update, so the
        /// frame on which it disappears can be detected.
        /// </summary>
        private static bool wasDrunk;

        public static void BindConfig(ConfigFile config)
        {
            Enabled = config.Bind("Drunk", "Enabled", true, "Пиво п'янить: сп'яніння, похмілля та компанія");
            DamageResist = config.Bind("Drunk", "DamageResist", 0.25f,
                "Яку частку шкоди забирає сп'яніння (0.25 = на 25% менше)");
            CompanyDamage = config.Bind("Drunk", "CompanyDamage", 0.15f,
                "Додаткова шкода, яку завдає гравець у компанії (0.15 = на 15% більше)");
            HangoverDuration = config.Bind("Drunk", "HangoverDuration", 300f, "Тривалість похмілля, секунд");
            CompanyRange = config.Bind("Drunk", "CompanyRange", 10f,
                "На якій відстані інший гравець складає компанію, метрів");
        }

        public static void Register()
        {
            if (Enabled == null || !Enabled.Value) return;

            // Сп'яніння й компанія тривають стільки ж, скільки ефект пива.
            var beerDuration = Mathf.Max(10f, BeerFeature.Duration.Value);
            drunk = Make<SE_Drunk>("SE_SapStationDrunk", "se_sapstation_drunk", beerDuration);
            hangover = Make<SE_Hangover>("SE_SapStationHangover", "se_sapstation_hangover", HangoverDuration.Value);
            BeerFeature.Set(hangover, 0.75f, "m_staminaRegenMultiplier");
            company = Make<SE_Company>("SE_SapStationCompany", "se_sapstation_company", beerDuration);
            // Reset so that a value left over from an earlier registration cannot start a hangover
            // on the first Update.
            wasDrunk = false;
        }

        /// <summary>
        /// Token and token + "_tooltip" are the localization keys that AddLocalization defines,
        /// each prefixed with "$" so the game translates them. Each effect is registered with
        /// Jotunn as soon as it is made.
        /// </summary>
        private static T Make<T>(string name, string token, float ttl) where T : StatusEffect
        {
            var eff = ScriptableObject.CreateInstance<T>();
            eff.name = name;
            eff.m_name = "$" + token;
            eff.m_tooltip = "$" + token + "_tooltip";
            eff.m_ttl = ttl;
            eff.m_icon = StationIcons.Create(StationIcons.Blank, name + "_icon");
            ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(eff, fixReference: false));
            return eff;
        }

        public static void Install(Harmony harmony)
        {
            if (Enabled == null || !Enabled.Value) return;

            // All three patches share one try, so an exception from the first stops the later ones
            // from being installed. A patch whose method is merely missing is skipped inside Patch
            // without throwing.
            try
            {
                Patch(harmony, typeof(Player), "ConsumeItem", null, nameof(ConsumePostfix));
                Patch(harmony, typeof(Character), "Damage", nameof(DamagePrefix), null);
                Patch(harmony, typeof(Player), "Update", null, nameof(UpdatePostfix));
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogWarning("Сп'яніння: не вдалося встановити патчі: " + ex.Message);
            }
        }

        private static void Patch(Harmony harmony, Type type, string name, string prefix, string postfix)
        {
            // AccessTools.Method returns null for an unknown method, which skips just this hook.
            // HarmonyMethod then looks up the prefix or postfix by name on DrunkFeature, which is
            // why the callers pass nameof.
            var method = AccessTools.Method(type, name);
            if (method == null)
            {
                Jotunn.Logger.LogWarning($"Сп'яніння: не знайдено {type.Name}.{name}, цю частину пропущено.");
                return;
            }
            harmony.Patch(method,
                prefix: prefix != null ? new HarmonyMethod(typeof(DrunkFeature), prefix) : null,
                postfix: postfix != null ? new HarmonyMethod(typeof(DrunkFeature), postfix) : null);
        }

        // Перший активний ефект типу T у персонажа або null.
        private static StatusEffect Find<T>(Character c) where T : StatusEffect
        {
            // An object without an SEMan, or without a readable effect list, counts as having no
            // effect of type T.
            var seman = c.GetSEMan();
            var effects = seman != null ? BeerFeature.ActiveEffects(seman) : null;
            if (effects == null) return null;
            foreach (var e in effects)
                if (e is T) return (StatusEffect)e;
            return null;
        }

        /// <summary>
        /// Після Player.ConsumeItem: випите пиво п'янить (час починається знову), а поруч з іншим
        /// гравцем дає ще й компанію.
        /// </summary>
        private static void ConsumePostfix(Player __instance, ItemDrop.ItemData item, bool __result)
        {
            try
            {
                // Harmony fills __result with ConsumeItem's return value, so an item that was not
                // consumed is ignored. Only items whose consume effect is SE_BeerStats count as
                // beer.
                if (!__result || drunk == null || item == null || !(item.m_shared.m_consumeStatusEffect is SE_BeerStats)) return;
                var seman = __instance.GetSEMan();
                seman.AddStatusEffect(drunk, true);

                var players = new List<Player>();
                // The list can contain the drinker, hence the skip below. The company effect goes
                // only to the drinker and is added once, however many others are near.
                Player.GetPlayersInRange(__instance.transform.position, CompanyRange.Value, players);
                foreach (var p in players)
                {
                    if (p == __instance) continue;
                    seman.AddStatusEffect(company, true);
                    break;
                }
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogWarning("Сп'яніння: помилка після вживання: " + ex.Message);
            }
        }

        /// <summary>
        /// Перед Character.Damage: п'яний отримує менше шкоди, нападник у компанії завдає більше.
        /// </summary>
        private static void DamagePrefix(Character __instance, HitData hit)
        {
            try
            {
                if (hit == null) return;
                if (Find<SE_Drunk>(__instance) != null)
                    hit.ApplyModifier(1f - Mathf.Clamp01(DamageResist.Value));
                var attacker = hit.GetAttacker();
                if (attacker != null && Find<SE_Company>(attacker) != null)
                    hit.ApplyModifier(1f + CompanyDamage.Value);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Після Player.Update (лише свій гравець): розмиття на камері за залишком сп'яніння,
        /// а коли сп'яніння минає — похмілля.
        /// </summary>
        private static void UpdatePostfix(Player __instance)
        {
            try
            {
                // Every player's Update reaches this postfix, but blur and hangover apply only to
                // the local one.
                if (__instance != Player.m_localPlayer) return;
                var cam = Camera.main;
                // This check runs every frame, so a replaced main camera gets its own DrunkBlur.
                if (cam != null && cam.GetComponent<DrunkBlur>() == null)
                    cam.gameObject.AddComponent<DrunkBlur>();

                var d = Find<SE_Drunk>(__instance);
                // The blur fades with the time left. For example, 60 s left of a 120 s ttl gives
                // 0.5. The m_ttl check avoids dividing by zero.
                DrunkBlur.Strength = d != null && d.m_ttl > 0f ? Mathf.Clamp01(d.GetRemaningTime() / d.m_ttl) : 0f;
                // The hangover is added only on the first frame after the drunk effect disappears
                // (true, then null). wasDrunk is updated after this check so that this edge is
                // seen exactly once.
                if (wasDrunk && d == null && hangover != null)
                    __instance.GetSEMan().AddStatusEffect(hangover, true);
                wasDrunk = d != null;
            }
            catch (Exception) { }
        }

        public static void AddLocalization()
        {
            var loc = LocalizationManager.Instance.GetLocalization();
            string lang = "English";
            // The keys carry no "$" and match the tokens built in Make. The language name is
            // passed by ref, as AddTranslation requires.
            loc.AddTranslation(ref lang, new Dictionary<string, string>
            {
                { "se_sapstation_drunk", "Drunk" },
                { "se_sapstation_drunk_tooltip", "The beer dulls the pain, and the world sways." },
                { "se_sapstation_hangover", "Hangover" },
                { "se_sapstation_hangover_tooltip", "A heavy head and slow breath. Stamina returns slower." },
                { "se_sapstation_company", "Good Company" },
                { "se_sapstation_company_tooltip", "Drinking together makes every blow land harder." },
                { "sapstation_tt_damage_dealt", "Damage dealt" },
                { "sapstation_tt_damage_taken", "Damage taken" }
            });

            lang = "Ukrainian";
            loc.AddTranslation(ref lang, new Dictionary<string, string>
            {
                { "se_sapstation_drunk", "Сп'яніння" },
                { "se_sapstation_drunk_tooltip", "Пиво притуплює біль, а світ похитується." },
                { "se_sapstation_hangover", "Похмілля" },
                { "se_sapstation_hangover_tooltip", "Важка голова й важкий подих. Витривалість відновлюється повільніше." },
                { "se_sapstation_company", "Добра компанія" },
                { "se_sapstation_company_tooltip", "Випите разом робить кожен удар сильнішим." },
                { "sapstation_tt_damage_dealt", "Завдана шкода" },
                { "sapstation_tt_damage_taken", "Отримана шкода" }
            });
        }
    }
}

/*
 * Optional link to the SeedBed mod, made entirely through reflection; Install warns and returns if
 * the mod's types or members are missing. Install finds the conversion list and
 * Germination.SetConversion, then patches SetConversion so that each call first runs Ensure, which
 * puts a configured Hops-to-Hops record in the list. With DebugLog on, it also logs AddItem and
 * DelayedTap. It blocks Helper.ChangeColor on beds that hold hops. Get and Set depend on convType,
 * which Install sets.
 */
using System;
using System.Collections;
using HarmonyLib;
using UnityEngine;

namespace SapStationMod
{
    internal static class SeedBedCompat
    {
        /// <summary>
        /// Ensure reads this field with a null target, which works only because the field is
        /// static.
        /// </summary>
        private static System.Reflection.FieldInfo listField;
        /// <summary>
        /// This is the list's element type, used to create new records and to look up member names.
        /// </summary>
        private static Type convType;
        private static bool loggedOnce;
        private static bool loggedEnsure;

        public static void Install(Harmony harmony)
        {
            Type pluginType = AccessTools.TypeByName("SeedBed.Plugin");
            Type germType = AccessTools.TypeByName("SeedBed.Functions.Germination");
            if (pluginType == null || germType == null)
            {
                Jotunn.Logger.LogWarning("SeedBed: не знайдено потрібні типи, хміль не підключено.");
                return;
            }

            listField = AccessTools.Field(pluginType, "_itemConversions");
            System.Reflection.MethodInfo setMethod =
                AccessTools.Method(germType, "SetConversion");
            if (listField == null || setMethod == null ||
                !listField.FieldType.IsGenericType)
            {
                Jotunn.Logger.LogWarning("SeedBed: невідома будова мода (інша версія?), хміль не підключено.");
                return;
            }
            // For a field typed List<X>, this takes X.
            convType = listField.FieldType.GetGenericArguments()[0];

            // Because this is a prefix, Ensure runs before every SetConversion call and rewrites
            // the Hops record with the current config each time.
            harmony.Patch(setMethod,
                prefix: new HarmonyMethod(typeof(SeedBedCompat), nameof(Prefix)));

            // The debug hooks are patched only if DebugLog is on when Install runs; turning it on
            // later adds no hooks.
            if (Plugin.DebugLog.Value)
            {
                System.Reflection.MethodInfo add =
                    AccessTools.Method(germType, "AddItem");
                if (add != null)
                    harmony.Patch(add,
                        prefix: new HarmonyMethod(typeof(SeedBedCompat), nameof(AddItemPrefix)),
                        postfix: new HarmonyMethod(typeof(SeedBedCompat), nameof(AddItemPostfix)));
                System.Reflection.MethodInfo tap =
                    AccessTools.Method(germType, "DelayedTap");
                if (tap != null)
                    harmony.Patch(tap,
                        prefix: new HarmonyMethod(typeof(SeedBedCompat), nameof(DelayedTapPrefix)));
            }

            Type helperType = AccessTools.TypeByName("SeedBed.Functions.Helper");
            System.Reflection.MethodInfo colorMethod =
                helperType != null ? AccessTools.Method(helperType, "ChangeColor") : null;
            // The colour hook is optional, and the hops record still works without it.
            if (colorMethod != null)
                harmony.Patch(colorMethod,
                    prefix: new HarmonyMethod(typeof(SeedBedCompat), nameof(ChangeColorPrefix)));
            Jotunn.Logger.LogInfo("SeedBed знайдено: хміль підключено до грядки.");
        }

        private static void Prefix()
        {
            try { Ensure(); }
            catch (Exception ex)
            {
                // Only the first failure is logged, because this prefix runs on every
                // SetConversion call.
                if (!loggedOnce)
                {
                    loggedOnce = true;
                    Jotunn.Logger.LogWarning("SeedBed: помилка додавання хмелю: " + ex.Message);
                }
            }
        }

        // Не перефарбовуємо грядку, на якій росте хміль (Pickable_Hops).
        private static bool ChangeColorPrefix(GameObject __0)
        {
            try
            {
                if (__0 == null)
                    return true;
                // The search includes inactive children. Returning false skips the original
                // ChangeColor, so a bed with any Pickable_Hops descendant keeps its colour. A null
                // object, no match, or an exception lets the original run.
                Transform[] kids = __0.GetComponentsInChildren<Transform>(true);
                for (int i = 0; i < kids.Length; i++)
                {
                    if (kids[i].name.StartsWith("Pickable_Hops",
                            System.StringComparison.Ordinal))
                        return false;
                }
            }
            catch (Exception) { }
            return true;
        }

        private static void Ensure()
        {
            // A null value, or one that is not an IList, leaves everything unchanged.
            IList il = listField.GetValue(null) as IList;
            if (il == null)
                return;

            // Config values below 1 are raised to 1, so 0 seeds becomes 1.
            int seed = Mathf.Max(1, Plugin.SeedBedSeedAmount.Value);
            int produced = Mathf.Max(1, Plugin.SeedBedProduced.Value);

            int found = 0;
            foreach (object conv in il)
            {
                if (conv == null)
                    continue;
                // Every record from Hops is overwritten, duplicates included, so config changes
                // take effect, and m_to is forced back to Hops.
                if ((string)Get(conv, "m_from") != "Hops")
                    continue;
                Set(conv, "m_to", "Hops");
                Set(conv, "m_seedAmount", seed);
                Set(conv, "m_producedItems", produced);
                found++;
            }
            // A new record is built with convType's parameterless constructor only when none
            // matched, so each call adds at most one entry.
            if (found == 0)
            {
                object conv = Activator.CreateInstance(convType);
                Set(conv, "m_from", "Hops");
                Set(conv, "m_to", "Hops");
                Set(conv, "m_seedAmount", seed);
                Set(conv, "m_producedItems", produced);
                il.Add(conv);
                found = 1;
            }
            // This is logged only once, even though Ensure runs on each SetConversion call.
            if (Plugin.DebugLog.Value && !loggedEnsure)
            {
                loggedEnsure = true;
                Jotunn.Logger.LogInfo(string.Format(
                    "SeedBed: запис Hops готовий (записів: {0}, насіння {1}, виходить {2}, усього конверсій {3})",
                    found, seed, produced, il.Count));
            }
        }

        private static void AddItemPrefix(ItemDrop.ItemData __1, ref int __state)
        {
            // Harmony's __state carries the stack size before AddItem into the postfix, with -1
            // for a null item. __1 and __2 bind the target's second and third arguments by
            // position.
            __state = __1 != null ? __1.m_stack : -1;
        }

        private static void AddItemPostfix(ItemDrop.ItemData __1, int __2, int __state, bool __result)
        {
            try
            {
                // A missing item or drop prefab is reported as "?".
                string name = (__1 != null && __1.m_dropPrefab != null)
                    ? __1.m_dropPrefab.name : "?";
                Jotunn.Logger.LogInfo(string.Format(
                    "SeedBed AddItem: предмет={0}, прийнято={1}, потрібно={2}, стек {3} -> {4}",
                    name, __result, __2, __state, __1 != null ? __1.m_stack : -1));
            }
            catch (Exception) { }
        }

        private static void DelayedTapPrefix(object __instance)
        {
            try
            {
                // Reads the pending tap item, asks the instance for its conversion, and logs the
                // produced count, or -1 if none matched. Reflection errors are swallowed so the
                // tap itself goes on.
                Type t = __instance.GetType();
                string item = AccessTools.Field(t, "m_delayedTapItem").GetValue(__instance) as string;
                object conv = AccessTools.Method(t, "GetItemConversion")
                    .Invoke(__instance, new object[] { item });
                int give = -1;
                if (conv != null)
                    give = (int)Get(conv, "m_producedItems");
                Jotunn.Logger.LogInfo(string.Format(
                    "SeedBed збір: предмет={0}, запис знайдено={1}, видати={2}",
                    item, conv != null, give));
            }
            catch (Exception) { }
        }

        private static object Get(object o, string name)
        {
            // Record members are read and written as fields, else as properties; GetProperty
            // returns null for a missing name, so this throws, and Prefix catches it.
            System.Reflection.FieldInfo field = AccessTools.Field(convType, name);
            return field != null ? field.GetValue(o) : convType.GetProperty(name).GetValue(o, null);
        }

        private static void Set(object o, string name, object value)
        {
            // This uses the same field-then-property lookup as Get, and a missing member throws
            // here too.
            System.Reflection.FieldInfo field = AccessTools.Field(convType, name);
            if (field != null)
                field.SetValue(o, value);
            else
                convType.GetProperty(name).SetValue(o, value, null);
        }
    }
}

/*
 * Accumulates water units on the object's ZDO while this client owns it, and hands all of them out
 * as dropped SapStationWater items on use. Start finds the ZNetView and schedules Tick, which
 * turns the network time elapsed since the last accumulation into whole units, capped at Max. The
 * hover text reads the same stored count. Interact claims ownership, drops the water in stacks,
 * then resets both the count and the timestamp.
 */
using System;
using UnityEngine;

namespace SapStationMod
{
    // Колодязь: дає воду (SapStationWater). З часом накопичує воду на ZDO:
    // по одній одиниці за кожні SecondsPerWater секунд, але не більше MaxWater.
    public class WaterWell : MonoBehaviour, Hoverable, Interactable
    {
        const string StoredKey = "sapwell_stored"; // накопичена вода
        const string LastKey = "sapwell_last";     // час останнього накопичення

        ZNetView nview;

        /// <summary>
        /// Config values are clamped to at least 1, so the cap is never zero and Tick never divides
        /// by zero.
        /// </summary>
        static int Max { get { return Math.Max(1, WaterFeature.MaxWater.Value); } }
        static float Seconds { get { return Math.Max(1f, WaterFeature.SecondsPerWater.Value); } }

        void Start()
        {
            nview = GetComponent<ZNetView>();
            if (nview == null) return;
            // Without a ZNetView nothing is scheduled; otherwise Tick first runs after 2 s and
            // then every 2 s.
            InvokeRepeating("Tick", 2f, 2f);
        }

        // Накопичення — лише власником ZDO, щоб не було накладок.
        void Tick()
        {
            if (nview == null || !nview.IsValid() || !nview.IsOwner() || ZNet.instance == null) return;
            ZDO z = nview.GetZDO();
            long now = ZNet.instance.GetTime().Ticks;
            long last = z.GetLong(LastKey, 0L);
            if (last == 0L) { z.Set(LastKey, now); return; } // перший запуск — лише запам'ятовуємо час
            int stored = z.GetInt(StoredKey, 0);
            // Moving the time forward while full means time spent full earns no water after the
            // well is emptied.
            if (stored >= Max) { z.Set(LastKey, now); return; }                 // повний — лише оновлюємо час
            // Ticks are 100 ns, so dividing by TicksPerSecond gives seconds. With Seconds = 60 and 150 s
            // elapsed, n = 2.
            int n = (int)((double)(now - last) / TimeSpan.TicksPerSecond / Seconds);
            if (n <= 0) return;
            // Each unit is added in one go but never pushes the count past Max.
            z.Set(StoredKey, Math.Min(Max, stored + n));
            // The timestamp advances by exactly n intervals rather than to now, so the remainder
            // carries over: with Seconds = 60 and 150 s elapsed, it moves by 120 s and leaves 30
            // s.
            z.Set(LastKey, last + (long)((double)n * Seconds * TimeSpan.TicksPerSecond));
        }

        // --- Hoverable ---
        public string GetHoverName() { return Localization.instance.Localize("$sapwell_name"); }
        public float GetHoverOffset() { return 0f; }
        public string GetHoverText()
        {
            if (nview == null || !nview.IsValid()) return "";
            int stored = nview.GetZDO().GetInt(StoredKey, 0);
            string t = string.Format("$sapwell_name\n$sapwell_stored: {0} / {1}", stored, Max);
            if (stored > 0) t += "\n[<color=yellow><b>$KEY_Use</b></color>] $sapwell_take";
            return Localization.instance.Localize(t);
        }

        // --- Interactable ---
        public bool Interact(Humanoid user, bool hold, bool alt)
        {
            // Held input is rejected, so holding the key does not repeat the take.
            if (hold || nview == null || !nview.IsValid()) return false;
            try
            {
                nview.ClaimOwnership();
                ZDO z = nview.GetZDO();
                int stored = z.GetInt(StoredKey, 0);
                // An empty well still counts as handled and shows a message.
                if (stored <= 0) { user.Message(MessageHud.MessageType.Center, Localization.instance.Localize("$sapwell_empty")); return true; }
                GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab("SapStationWater") : null;
                ItemDrop item = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
                if (item == null) { Jotunn.Logger.LogWarning("Колодязь: предмет 'SapStationWater' не знайдено в ObjectDB"); return true; }
                var data = item.m_itemData.Clone();
                data.m_dropPrefab = prefab;
                // The count is split into stacks: with stored = 25 and a stack size of 10, three
                // drops of 10, 10 and 5 are made.
                int stackSize = Math.Max(1, data.m_shared.m_maxStackSize);
                int remaining = stored;
                while (remaining > 0)
                {
                    int chunk = Math.Min(remaining, stackSize);
                    // Each stack lands 1 m up and 0.9 m in front, with up to 0.2 m of random
                    // horizontal offset.
                    Vector3 pos = transform.position + Vector3.up * 1f + transform.forward * 0.9f + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, UnityEngine.Random.Range(-0.2f, 0.2f));
                    ItemDrop.DropItem(data, chunk, pos, Quaternion.identity);
                    remaining -= chunk;
                }
                z.Set(StoredKey, 0);
                // Restarting the timestamp here makes accumulation begin again from the moment of
                // taking.
                z.Set(LastKey, ZNet.instance.GetTime().Ticks);
                // ефект крана і сплеск води над колодязем
                StationFx.PlayTapEffect(transform.position + Vector3.up * 0.8f);
                StationFx.Splash(transform.position + Vector3.up * 0.7f, Vector3.up, WaterFeature.WaterMaterial);
                string msg = Localization.instance.Localize("$sapwell_taken");
                // The taken count is inserted into the localized message as {0}.
                user.Message(MessageHud.MessageType.Center, string.Format(msg, stored));
                return true;
            }
            catch (Exception e) { Jotunn.Logger.LogError(string.Format("WaterWell.Interact: {0}", e)); return true; }
        }
        public bool UseItem(Humanoid user, ItemDrop.ItemData item) { return false; }
    }
}

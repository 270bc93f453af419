/*
 * Turns elapsed game time into stored sap on a networked station and shows that state to every
 * nearby client. Only the owner's Tick, every two seconds, converts whole production cycles into
 * sap, limited by capacity and, when required, by the berry stock, and writes the results to the
 * ZDO. Collecting, adding berries and upgrading each claim ownership before they change the same
 * ZDO values. Every client reads those values once a second and hands fill, berry fill, production
 * state and level to StationAnimator through SetState. StationAnimator then drives child
 * visibility, the press motion, lantern flicker and a looping bubble sound, all locally and only
 * while the local player is within range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Audio;

namespace SapStationMod
{
    // Поведінка станції: накопичує сік і за потреби витрачає ягоди (усе зберігається в ZDO),
    // збір, додавання і покращення спершу забирають власність над об'єктом
    public class SapStation : MonoBehaviour, Hoverable, Interactable
    {
        /// <summary>
        /// These ZDO keys hold the station's shared state. LastKey stores ZNet time in ticks, and 0
        /// means production has not started yet.
        /// </summary>
        private const string StoredKey = "sapstation_stored";
        private const string LastKey = "sapstation_last";
        private const string BerriesKey = "sapstation_berries";
        private const string LevelKey = "sapstation_level";
        private const string FracKey = "sapstation_frac"; // дробовий залишок виробітку
        private const string SapPrefab = "Sap";

        private ZNetView nview;
        /// <summary>
        /// Start finds both components that Tick and UpdateVisuals depend on. Without a ZNetView
        /// nothing is scheduled, so the station never produces, and every public entry point
        /// returns early because nview is null.
        /// </summary>
        private void Start()
        {
            nview = GetComponent<ZNetView>();
            if (nview == null)
            {
                Jotunn.Logger.LogWarning("SapStation: не знайдено ZNetView");
                return;
            }
            animator = GetComponentInChildren<StationAnimator>(true);
            // These timers run on every client. Tick returns at once on non-owners, while
            // UpdateVisuals only reads the ZDO, so it is safe to run everywhere.
            InvokeRepeating("Tick", 2f, 2f);
            InvokeRepeating("UpdateVisuals", 0.5f, 1f);
        }

        private StationAnimator animator;

        /// <summary>
        /// Both berry settings below are clamped to at least 1, so the divisions in Tick and
        /// UpdateVisuals cannot divide by zero when the config holds 0 or a negative value.
        /// </summary>
        private static bool NeedBerries { get { return Plugin.RequireBerries.Value; } }
        private static int MaxBerries { get { return Math.Max(1, Plugin.MaxBerries.Value); } }
        private static int BerriesPerCycle { get { return Math.Max(1, Plugin.BerriesPerCycle.Value); } }
        /// <summary>
        /// Capacity is the configured maximum scaled by the level's yield, rounded, and never less
        /// than 1. For example, MaxStored 50 at yield 1.5 gives 75.
        /// </summary>
        private static int MaxSap(int level)
        {
            return Math.Max(1, Mathf.RoundToInt(Plugin.MaxStored.Value * Plugin.YieldForLevel(level)));
        }
        private static int GetLevel(ZDO zdo)
        {
            // A missing level reads as 1. Stored values are clamped to 1..MaxLevel.
            return Mathf.Clamp(zdo.GetInt(LevelKey, 1), 1, Plugin.MaxLevel);
        }

        // Переклад Valheim з розставленими підставляннями ({0} → значення)
        private static string T(string token, params object[] args)
        {
            // The token is localized first to get a format string, then {0} is filled, then the
            // result is localized again so that $ tokens inside the arguments, such as item names
            // from ItemToken, are translated too. A malformed format string makes string.Format
            // throw, and every caller catches that inside its try block.
            string fmt = Localization.instance.Localize(token);
            return Localization.instance.Localize(string.Format(fmt, args));
        }

        private static string Msg(string token)
        {
            return Localization.instance.Localize(token);
        }

        /// <summary>
        /// Only the current owner advances production, so two clients can never both add sap for
        /// the same interval.
        /// </summary>
        private void Tick()
        {
            if (nview == null || !nview.IsValid() || !nview.IsOwner()) return;
            if (ZNet.instance == null) return;

            ZDO zdo = nview.GetZDO();
            long now = ZNet.instance.GetTime().Ticks;
            long last = zdo.GetLong(LastKey, 0L);
            // A fresh station only records the current time here. Without this, the whole span
            // since time zero would be counted as production on the first tick.
            if (last == 0L)
            {
                zdo.Set(LastKey, now);
                return;
            }

            int level = GetLevel(zdo);
            int max = MaxSap(level);
            int stored = zdo.GetInt(StoredKey, 0);
            int berries = zdo.GetInt(BerriesKey, 0);

            // While the station is full or short of berries, LastKey keeps moving to now. Idle
            // time is therefore never turned into production later, once space or berries come
            // back.
            if (stored >= max || (NeedBerries && berries < BerriesPerCycle))
            {
                zdo.Set(LastKey, now);
                return;
            }

            // Цикли за проміжок часу, обмежуємо місткістю та запасом ягід
            int cycles = (int)((double)(now - last) / TimeSpan.TicksPerSecond / Math.Max(1f, Plugin.SapSeconds.Value));
            // Returning before a whole cycle has passed leaves LastKey untouched, so elapsed time
            // builds up across ticks. After a production step, LastKey jumps to now, so seconds
            // past the last whole cycle are not carried over.
            if (cycles <= 0) return;
            // Yield can be fractional; for example, SapAmount 1 at yield 1.5 gives 1.5 sap per
            // cycle, and the fractional part is kept in FracKey.
            double perCycle = Math.Max(1, Plugin.SapAmount.Value) * Plugin.YieldForLevel(level);
            double frac = zdo.GetFloat(FracKey, 0f);
            // Циклів до заповнення з урахуванням дробового залишку
            int toFill = Math.Max(1, (int)Math.Ceiling((max - stored - frac) / perCycle));
            cycles = Math.Min(cycles, toFill);
            // Integer division gives the number of cycles the stock can pay for; for example, 5
            // berries at 2 per cycle allow 2 cycles.
            if (NeedBerries) cycles = Math.Min(cycles, berries / BerriesPerCycle);
            if (cycles <= 0) return;

            // For example, frac 0.5 plus 2 cycles of 1.5 gives 3.5, so 3 sap is produced and 0.5
            // is kept. The small epsilon keeps a sum such as 2.9999999, caused by storing frac as
            // a float, from rounding down to 2.
            double total = frac + cycles * perCycle;
            int produced = (int)Math.Floor(total + 1e-6); // запас на похибку округлення
            frac = Math.Max(0d, total - produced);
            // Production is clipped at capacity. Once the station is full the remainder is
            // dropped, so the next fill starts from zero.
            int newStored = Math.Min(max, stored + produced);
            if (newStored >= max) frac = 0d;

            zdo.Set(StoredKey, newStored);
            zdo.Set(FracKey, (float)frac);
            // Berries are charged for every cycle run. Since cycles was already capped by the
            // stock, the result cannot go below zero.
            if (NeedBerries)
                zdo.Set(BerriesKey, berries - cycles * BerriesPerCycle);
            zdo.Set(LastKey, now);

            if (Plugin.DebugLog.Value)
                Jotunn.Logger.LogInfo("SapStation (рівень " + level + "): сік " + stored + " -> " + newStored + ", ягід " + berries + " -> " + zdo.GetInt(BerriesKey, 0) + " (циклів: " + cycles + ")");
        }

        // Вигляд: передаємо аніматору заповнення соком і ягодами, стан виробництва і рівень.
        // Лише читання ZDO, зайвого трафіку нема.
        private void UpdateVisuals()
        {
            // This refresh only reads the ZDO. With no StationAnimator child there is nothing to
            // drive, so it returns.
            if (animator == null || nview == null || !nview.IsValid()) return;
            ZDO zdo = nview.GetZDO();
            int level = GetLevel(zdo);
            int max = MaxSap(level);
            int stored = zdo.GetInt(StoredKey, 0);
            int berries = zdo.GetInt(BerriesKey, 0);
            // Stored sap can exceed max after capacity is lowered in config, because Tick only
            // caps new production. SetState clamps the fill to 0..1.
            float fill = (float)stored / max;
            // When berries are not required, the fruit display follows the sap level instead.
            float berryFill = NeedBerries ? (float)berries / MaxBerries : fill;
            // This matches Tick's idle condition, so the press animation and bubbling stop exactly
            // when production stops.
            bool producing = stored < max && (!NeedBerries || berries >= BerriesPerCycle);
            animator.SetState(fill, berryFill, producing, level);
        }

        public string GetHoverName()
        {
            return Msg("$sapstation_name");
        }

        public float GetHoverOffset()
        {
            return 0f;
        }

        public string GetHoverText()
        {
            // An empty string is returned while the network view is not ready.
            if (nview == null || !nview.IsValid()) return "";
            ZDO zdo = nview.GetZDO();
            int level = GetLevel(zdo);
            int max = MaxSap(level);
            int stored = zdo.GetInt(StoredKey, 0);
            int berries = zdo.GetInt(BerriesKey, 0);
            // Invariant formatting with up to two decimals: 1.5 shows as 1.5, 2 as 2, and 1.333 as
            // 1.33.
            string mult = Plugin.YieldForLevel(level).ToString("0.##", CultureInfo.InvariantCulture);
            // The tokens stay raw and the whole text is localized once at the end. MaxLevel is the
            // top level that GetLevel clamps to.
            string text = string.Format("$sapstation_name\n$sapstation_level: {0}/{1} (x{2})", level, Plugin.MaxLevel, mult);
            text += string.Format("\n$sapstation_stored: {0} / {1}", stored, max);
            if (NeedBerries)
            {
                text += string.Format("\n$sapstation_berries: {0} / {1}", berries, MaxBerries);
                // The missing-berries warning is shown only while there is still room for sap,
                // since a full station would not produce anyway.
                if (berries < BerriesPerCycle && stored < max)
                    text += "\n<color=orange>$sapstation_needberries</color>";
            }
            if (stored > 0)
                text += "\n[<color=yellow><b>$KEY_Use</b></color>] $sapstation_collect";
            if (NeedBerries)
                text += "\n[<color=yellow><b>$KEY_AltPlace + $KEY_Use</b></color>] $sapstation_addberries";
            if (level < Plugin.MaxLevel)
            {
                // The cost shown is for the next level, using the same parser and item-name lookup
                // that TryUpgrade uses to check and charge it.
                List<KeyValuePair<string, int>> cost = ParseCost(Plugin.UpgradeCost(level + 1));
                text += string.Format("\n<color=#bbbbbb>$sapstation_upgrade {0}: {1}\n$sapstation_upgradeuse</color>",
                    level + 1, CostText(cost));
            }
            return Localization.instance.Localize(text);
        }

        // "LoxPelt:15,Entrails:20" -> [(LoxPelt, 15), (Entrails, 20)]
        private static List<KeyValuePair<string, int>> ParseCost(string text)
        {
            // Entries that do not split into exactly one name and one amount, or whose amount is
            // not a positive integer, are skipped silently. When the list comes back empty,
            // IsUpgradeMaterial matches no item for that level.
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            if (string.IsNullOrEmpty(text)) return list;
            foreach (string part in text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = part.Trim().Split(':');
                int amount;
                if (pair.Length == 2 && int.TryParse(pair[1].Trim(), out amount) && amount > 0)
                    list.Add(new KeyValuePair<string, int>(pair[0].Trim(), amount));
            }
            return list;
        }

        private static string ItemToken(string prefabName)
        {
            // The prefab name is mapped to the item's shared name token, which both inventory
            // counting and display use. If ObjectDB or the prefab is unavailable, the raw prefab
            // name is returned instead.
            GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(prefabName) : null;
            ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
            return drop != null ? drop.m_itemData.m_shared.m_name : prefabName;
        }

        private static string CostText(List<KeyValuePair<string, int>> cost)
        {
            // The result looks like "15 X, 20 Y", where X and Y are name tokens. These are
            // translated later by the hover text's single Localize call.
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, int> c in cost)
                parts.Add(c.Value + " " + ItemToken(c.Key));
            return string.Join(", ", parts.ToArray());
        }

        private bool IsUpgradeMaterial(ItemDrop.ItemData item)
        {
            // Only materials for the next level count, matched on the drop prefab name, ignoring
            // case. At the top level the last upgrade's materials still count, so TryUpgrade can say
            // the station is at the maximum.
            int level = Math.Min(GetLevel(nview.GetZDO()), Plugin.MaxLevel - 1);
            // The material check compares the item's drop prefab name against the cost entries, so
            // the upgrade config is written with prefab names and not with display names.
            foreach (KeyValuePair<string, int> c in ParseCost(Plugin.UpgradeCost(level + 1)))
                if (string.Equals(c.Key, item.m_dropPrefab.name, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        private bool TryUpgrade(Humanoid user)
        {
            try
            {
                // Ownership is claimed first so that the level written below comes from the owner.
                nview.ClaimOwnership();
                ZDO zdo = nview.GetZDO();
                int level = GetLevel(zdo);
                if (level >= Plugin.MaxLevel)
                {
                    user.Message(MessageHud.MessageType.Center, Msg("$sapstation_maxlevel"));
                    return true;
                }
                // The cost is checked in two passes. Every requirement is counted first, and items
                // are removed only if nothing is missing, so a failed upgrade takes nothing. Every
                // path returns true, so the game treats the item use as handled.
                List<KeyValuePair<string, int>> cost = ParseCost(Plugin.UpgradeCost(level + 1));
                Inventory inv = user.GetInventory();
                List<string> missing = new List<string>();
                foreach (KeyValuePair<string, int> c in cost)
                {
                    string token = ItemToken(c.Key);
                    // Items are counted by the name token from ItemToken, so all stacks of that
                    // item in the inventory add up.
                    int have = inv.CountItems(token, -1, true);
                    if (have < c.Value)
                        missing.Add((c.Value - have) + " " + token);
                }
                if (missing.Count > 0)
                {
                    user.Message(MessageHud.MessageType.Center, T("$sapstation_missing", string.Join(", ", missing.ToArray())));
                    return true;
                }
                foreach (KeyValuePair<string, int> c in cost)
                    inv.RemoveItem(ItemToken(c.Key), c.Value, -1, true);
                // The next GetLevel call clamps this value, so it can never read above MaxLevel.
                zdo.Set(LevelKey, level + 1);
                StationFx.PlayAddEffect(transform.TransformPoint(new Vector3(0f, 1f, 0.3f)));
                StationFx.Splash(transform.TransformPoint(new Vector3(0f, 1.9f, 0.7f)), transform.up, StationModel.SapMaterial);
                user.Message(MessageHud.MessageType.Center, T("$sapstation_upgraded", level + 1));
                if (Plugin.DebugLog.Value)
                    Jotunn.Logger.LogInfo("SapStation: покращено до рівня " + (level + 1));
                // The visuals are refreshed at once, so the new level studs appear without waiting
                // for the one-second timer.
                UpdateVisuals();
                return true;
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogError("SapStation.TryUpgrade: " + ex);
                user.Message(MessageHud.MessageType.Center, Msg("$sapstation_error"));
                return true;
            }
        }

        // Взаємодія: E — забрати сік, alt+E — додати ягоди з інвентаря
        public bool Interact(Humanoid user, bool hold, bool alt)
        {
            // Held input is ignored, so keeping the key down does not collect again and again.
            // Alt-use without the berry requirement falls through to Collect.
            if (hold || nview == null || !nview.IsValid()) return false;
            if (alt && NeedBerries)
                return AddBerries(user, null);
            return Collect(user);
        }

        // Використання предмета: ягоди — додати, матеріал покращення — покращити станцію
        public bool UseItem(Humanoid user, ItemDrop.ItemData item)
        {
            if (nview == null || !nview.IsValid() || item == null || item.m_dropPrefab == null)
                return false;
            // Berries are checked before upgrade materials, so an item listed in both settings is
            // always added as berries.
            if (NeedBerries && IsBerry(item))
                return AddBerries(user, item);
            if (IsUpgradeMaterial(item))
                return TryUpgrade(user);
            return false;
        }

        private static bool IsBerry(ItemDrop.ItemData item)
        {
            if (item == null || item.m_dropPrefab == null) return false;
            string prefabName = item.m_dropPrefab.name;
            // The berry list is comma-separated and compared after trimming and without regard to
            // case, using the drop prefab name.
            foreach (string b in Plugin.BerryItems.Value.Split(new char[] { ',' }))
                if (string.Equals(b.Trim(), prefabName, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        private bool AddBerries(Humanoid user, ItemDrop.ItemData specific)
        {
            try
            {
                // Ownership is claimed before reading, so the count and the write below belong to
                // the same owner.
                nview.ClaimOwnership();
                ZDO zdo = nview.GetZDO();
                int berries = zdo.GetInt(BerriesKey, 0);
                // This can be negative when MaxBerries is lowered below the stored count, and that
                // case is treated as full.
                int free = MaxBerries - berries;
                if (free <= 0)
                {
                    user.Message(MessageHud.MessageType.Center, Msg("$sapstation_berriesfull"));
                    return true;
                }
                Inventory inv = user.GetInventory();
                int added = 0;
                List<ItemDrop.ItemData> stacks = new List<ItemDrop.ItemData>();
                // Only the stack that was used is taken from. With no specific item, every berry
                // stack in the inventory is gathered in inventory order.
                if (specific != null)
                {
                    stacks.Add(specific);
                }
                else
                {
                    foreach (ItemDrop.ItemData it in inv.GetAllItems())
                        if (IsBerry(it)) stacks.Add(it);
                }
                foreach (ItemDrop.ItemData it in stacks)
                {
                    if (free <= 0) break;
                    // For example, MaxBerries 20 with 15 stored leaves 5 free, so a stack of 8
                    // gives up 5 berries and keeps 3.
                    int take = Math.Min(it.m_stack, free);
                    if (take <= 0) continue;
                    inv.RemoveItem(it, take);
                    free -= take;
                    added += take;
                }
                if (added <= 0)
                {
                    user.Message(MessageHud.MessageType.Center, Msg("$sapstation_noberries"));
                    return true;
                }
                zdo.Set(BerriesKey, berries + added);
                // When the old stock could not pay for a cycle, the production clock restarts now,
                // so the first cycle counts from the moment berries arrive.
                if (berries < BerriesPerCycle && ZNet.instance != null)
                    zdo.Set(LastKey, ZNet.instance.GetTime().Ticks);
                StationFx.PlayAddEffect(transform.TransformPoint(new Vector3(0f, 1f, 0.3f)));
                user.Message(MessageHud.MessageType.Center, T("$sapstation_berriesadded", added));
                if (Plugin.DebugLog.Value)
                    Jotunn.Logger.LogInfo("SapStation: додано ягід " + added + ", тепер " + (berries + added));
                UpdateVisuals();
                return true;
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogError("SapStation.AddBerries: " + ex);
                user.Message(MessageHud.MessageType.Center, Msg("$sapstation_error"));
                return true;
            }
        }

        // Збирання: забираємо власність і викидаємо весь накопичений сік стосами
        private bool Collect(Humanoid user)
        {
            try
            {
                // Collecting claims ownership so that the reset to zero below cannot be
                // overwritten by another owner's Tick.
                nview.ClaimOwnership();
                ZDO zdo = nview.GetZDO();
                int collected = zdo.GetInt(StoredKey, 0);
                if (Plugin.DebugLog.Value)
                    Jotunn.Logger.LogInfo("SapStation: Interact, накопичено " + collected);
                if (collected <= 0)
                {
                    user.Message(MessageHud.MessageType.Center, Msg("$sapstation_empty"));
                    return true;
                }
                GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(SapPrefab) : null;
                ItemDrop drop = prefab != null ? prefab.GetComponent<ItemDrop>() : null;
                if (drop == null)
                {
                    Jotunn.Logger.LogWarning("SapStation: предмет '" + SapPrefab + "' не знайдено в ObjectDB");
                    user.Message(MessageHud.MessageType.Center, Msg("$sapstation_noitem"));
                    return true;
                }
                ItemDrop.ItemData itemData = drop.m_itemData.Clone();
                itemData.m_dropPrefab = prefab;
                // Sap is dropped in stacks of the item's maximum size; for example, 45 sap with a
                // maximum of 20 drops 20, 20 and 5. The floor of 1 keeps the loop finite if the
                // stack size is 0.
                int stack = Math.Max(1, itemData.m_shared.m_maxStackSize);
                int remaining = collected;
                while (remaining > 0)
                {
                    int amount = Math.Min(remaining, stack);
                    // Each stack spawns 1.3 m up and 0.8 m in front of the station, with a random
                    // horizontal offset of up to 0.2 m, so the stacks do not overlap exactly.
                    Vector3 pos = transform.position + Vector3.up * 1.3f + transform.forward * 0.8f
                                  + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, UnityEngine.Random.Range(-0.2f, 0.2f));
                    ItemDrop.DropItem(itemData, amount, pos, Quaternion.identity);
                    remaining -= amount;
                }
                // The store is emptied and the clock restarted, while FracKey is left as it was,
                // so a partial unit carries into the next fill.
                zdo.Set(StoredKey, 0);
                zdo.Set(LastKey, ZNet.instance.GetTime().Ticks);
                // A null SoundEnabled counts as enabled here, while the animator's bubble source
                // needs it to be set and true.
                if (Plugin.SoundEnabled == null || Plugin.SoundEnabled.Value)
                    StationFx.PlayTapEffect(transform.TransformPoint(new Vector3(0f, 0.95f, 0.5f)));
                StationFx.Splash(transform.TransformPoint(new Vector3(0f, 0.95f, 0.45f)),
                    (transform.up + transform.forward * 0.5f).normalized, StationModel.SapMaterial);
                user.Message(MessageHud.MessageType.Center, T("$sapstation_collected", collected));
                UpdateVisuals();
                return true;
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogError("SapStation.Collect: " + ex);
                user.Message(MessageHud.MessageType.Center, Msg("$sapstation_error"));
                return true;
            }
        }

    }

    // Вигляд станції: сік у пресі й бочці, ягоди, знаки рівня, рух преса, мерехтіння світла
    // і булькотіння; усе керується локально, без ZDO/RPC
    public class StationAnimator : MonoBehaviour
    {
        /// <summary>
        /// One press cycle lasts 14 seconds, and Update splits it into lowering, holding, raising
        /// and resting phases.
        /// </summary>
        private const float Cycle = 14f;      // тривалість циклу, с
        private const float Travel = 0.1f;    // зсув, м
        private const float Turn = 300f;      // кут розвороту
        /// <summary>
        /// This is compared against the squared distance, so no square root is needed each frame.
        /// </summary>
        private const float MaxDistance = 40f; // далі не озвучуємо й не анімуємо
        private const float BubbleVolume = 0.2f;

        private Transform press;              // рухома частина преса
        private Vector3 pressBase;
        private Light lantern;
        private float lanternBase;
        private float offset;
        private GameObject pressSap;          // сік у пресі
        private AudioSource bubbleSrc;
        private readonly List<GameObject> fruits = new List<GameObject>();
        private readonly List<GameObject> barrelSap = new List<GameObject>();
        private readonly List<GameObject> studs = new List<GameObject>();
        /// <summary>
        /// Both last-values start at -1, so the first ApplyFill always applies level, fill and
        /// berries.
        /// </summary>
        private int level = 3;
        private int lastLevel = -1;
        /// <summary>
        /// Production starts as true, so the press animates from spawn until the first SetState
        /// reports the real state.
        /// </summary>
        private bool active = true;
        private float fill = 1f;
        private float berryFill = 1f;
        private float lastFill = -1f;
        private float lastBerryFill = -1f;
        /// <summary>
        /// This counts seconds into the current press cycle, and 0 means the press is at rest.
        /// </summary>
        private float clock;

        private void Awake()
        {
            // PressMover is looked up as a direct child, and the light is searched recursively,
            // including inactive children.
            press = transform.Find("PressMover");
            if (press != null) pressBase = press.localPosition;
            lantern = GetComponentInChildren<Light>(true);
            if (lantern != null) lanternBase = lantern.intensity;
            // The phase offset comes from world position, so neighbouring stations flicker out of
            // step; for example, x 10 and z 5 give |31 + 8.5| % 14 = 11.5.
            offset = Mathf.Abs(transform.position.x * 3.1f + transform.position.z * 1.7f) % Cycle;
            // Збираємо дочірні об'єкти: ягоди, сік у бочці, сік у пресі та знаки рівня
            foreach (Transform child in transform)
            {
                string n = child.name;
                if (n == "Fruit") fruits.Add(child.gameObject);
                else if (n == "BarrelSap") barrelSap.Add(child.gameObject);
                else if (n == "PressSap") pressSap = child.gameObject;
                else if (n == "LevelStud") studs.Add(child.gameObject);
            }

            // The sound setting is read only here, so changing it later neither adds nor removes
            // the bubble source on an existing station.
            if (Plugin.SoundEnabled != null && Plugin.SoundEnabled.Value)
            {
                // Звук булькотіння біля бочки
                bubbleSrc = CreateSource("BubbleAudio", new Vector3(0f, 1f, 0.1f), StationFx.GetBubble());
            }
        }

        private AudioSource CreateSource(string objName, Vector3 localPos, AudioClip clip)
        {
            // The source starts silent and stopped. UpdateAudio fades it in and Toggle starts
            // playback, and sound falls off linearly from 1.5 m to 12 m.
            GameObject go = new GameObject(objName);
            go.transform.SetParent(transform, false);
            go.transform.localPosition = localPos;
            AudioSource src = go.AddComponent<AudioSource>();
            src.clip = clip;
            src.loop = true;
            src.playOnAwake = false;
            src.volume = 0f;
            src.spatialBlend = 1f;
            src.minDistance = 1.5f;
            src.maxDistance = 12f;
            src.rolloffMode = AudioRolloffMode.Linear;
            src.dopplerLevel = 0f;
            AudioMixerGroup group = StationFx.GetSfxGroup();
            if (group != null) src.outputAudioMixerGroup = group;
            return src;
        }

        public void SetState(float sapFill, float newBerryFill, bool producing, int stationLevel)
        {
            // Only this method updates the cached state. SapStation.UpdateVisuals calls it once a
            // second, as well as after each successful interaction.
            active = producing;
            fill = Mathf.Clamp01(sapFill);
            berryFill = Mathf.Clamp01(newBerryFill);
            level = stationLevel;
            ApplyFill();
        }

        // Знаки рівня, сік і ягоди показуються й ховаються локально (GameObject.SetActive – без ZDO та мережі)
        private void ApplyFill()
        {
            if (level != lastLevel)
            {
                lastLevel = level;
                // The first level studs are shown and the rest are hidden; studs beyond the level
                // count stay hidden.
                for (int i = 0; i < studs.Count; i++)
                    if (studs[i] != null) studs[i].SetActive(i < level);
            }
            // The child objects are touched only when a fill value has actually changed, and level
            // changes are handled separately above.
            if (Mathf.Approximately(fill, lastFill) && Mathf.Approximately(berryFill, lastBerryFill)) return;
            lastFill = fill;
            lastBerryFill = berryFill;

            // Ягоди вмикаються вперемішку по шести групах, щоб заповнення було рівномірним
            int n = fruits.Count;
            // With 12 fruits there are 2 slots per group. Fruit 0 and 6 take slots 0 and 1, fruit
            // 1 and 7 take slots 2 and 3, and so on. A berry fill of 0.5 shows slots 0 to 5, which
            // means fruits 0, 1, 2, 6, 7 and 8.
            int slots = Mathf.Max(1, n / 6);
            // Rounding up means any nonzero berry fill shows at least one fruit.
            int berries = berryFill > 0f ? Mathf.CeilToInt(berryFill * n) : 0;
            for (int i = 0; i < n; i++)
            {
                int slot = (i % 6) * slots + i / 6;
                if (fruits[i] != null) fruits[i].SetActive(slot < berries);
            }

            int bs = barrelSap.Count;
            for (int i = 0; i < bs; i++)
                if (barrelSap[i] != null) barrelSap[i].SetActive(fill > (float)i / bs);
            // The press sap appears only above 2% fill, so a nearly empty station shows a dry
            // press.
            if (pressSap != null) pressSap.SetActive(fill > 0.02f);
        }

        private void Update()
        {
            // This runs every frame on each client. Out of range, the sound is silenced and the
            // press stays where it was.
            Player p = Player.m_localPlayer;
            if (p == null) return;
            // Гравець далеко – глушимо звук і не анімуємо
            if ((p.transform.position - transform.position).sqrMagnitude > MaxDistance * MaxDistance)
            {
                SilenceAudio();
                return;
            }

            // A null AnimateEnabled setting counts as enabled. With animation off, amount stays 0,
            // so the press snaps back to its rest pose.
            bool anim = Plugin.AnimateEnabled == null || Plugin.AnimateEnabled.Value;
            float dt = Time.deltaTime;
            float amount = 0f; // 0..1 положення преса

            if (anim)
            {
                // Анімуємо цикл, коли станція виробляє, або доводимо його до кінця після зупинки
                if (active || clock > 0f)
                {
                    clock += dt;
                    // While producing, the overshoot is kept so the cycle loops smoothly. After a
                    // stop, the running cycle plays to its end and then resets to 0, where the
                    // press is at rest.
                    if (clock >= Cycle)
                        clock = active ? clock - Cycle : 0f;
                    float t = clock;
                    if (t < 5f) amount = Smooth(t / 5f);         // 0–5 с: опускання
                    else if (t < 7f) amount = 1f;                // 5–7 с: унизу
                    else if (t < 12f) amount = 1f - Smooth((t - 7f) / 5f); // 7–12 с: підйом
                    else amount = 0f;                            // 12–14 с: спокій
                }
            }

            if (press != null)
            {
                // At full travel the press sits 0.1 m lower and is turned 300 degrees about its
                // local Y axis.
                press.localPosition = pressBase + Vector3.down * (Travel * amount);
                press.localRotation = Quaternion.Euler(0f, Turn * amount, 0f);
            }
            if (lantern != null)
            {
                // Мерехтіння світла: два несинхронні синуси
                float flicker = 1f + 0.1f * Mathf.Sin(Time.time * 7f + offset) + 0.06f * Mathf.Sin(Time.time * 13.7f + offset * 2f);
                // The two sines keep intensity between 0.84 and 1.16 times the base value.
                lantern.intensity = lanternBase * flicker;
            }

            UpdateAudio(dt);
        }

        private void UpdateAudio(float dt)
        {
            if (bubbleSrc != null)
            {
                float target = active ? BubbleVolume : 0f;
                // Volume moves 0.5 per second toward its target, so fading in to 0.2 takes 0.4
                // seconds.
                bubbleSrc.volume = Mathf.MoveTowards(bubbleSrc.volume, target, dt * 0.5f);
                Toggle(bubbleSrc);
            }
        }

        private static void Toggle(AudioSource src)
        {
            // Pausing rather than stopping keeps the loop's position, so playback resumes where it
            // left off.
            if (src.volume > 0.001f && !src.isPlaying) { src.Play(); return; }
            if (src.volume <= 0.001f && src.isPlaying) src.Pause();
        }

        private void SilenceAudio()
        {
            if (bubbleSrc != null && bubbleSrc.isPlaying) { bubbleSrc.volume = 0f; bubbleSrc.Pause(); }
        }

        private static float Smooth(float x)
        {
            // This is smoothstep, 3x² − 2x³: 0 maps to 0, 0.5 to 0.5 and 1 to 1, with zero slope
            // at both ends, so the press eases in and out.
            return x * x * (3f - 2f * x);
        }
    }
}

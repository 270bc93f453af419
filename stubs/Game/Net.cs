// Stand-in for the game's networking and registries, for one local peer: ZDO (an object's named
// values), ZNetView, ZNet (the game clock), ZNetScene and ObjectDB (prefabs and items by name),
// ZoneSystem (global keys), Localization ($tokens), and the Hoverable/Interactable interfaces.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>A hash that is the same on every run, as the game keys its ZDO values.</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int hash1 = 5381, hash2 = hash1;
            for (int i = 0; i < str.Length; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ str[i];
                if (i + 1 < str.Length) hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
            }
            return hash1 + hash2 * 1566083941;
        }
    }
}

public interface Hoverable
{
    string GetHoverText();
    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class ZDO
{
    /// <summary>The one local peer; a ZDO owned by anyone else is a remote peer's.</summary>
    public const long LocalPeer = 1;

    private readonly Dictionary<int, object> values = new Dictionary<int, object>();
    private long owner = LocalPeer;

    public bool IsOwner() { return owner == LocalPeer; }
    public void SetOwner(long uid) { owner = uid; }

    public void Set(string name, int value) { values[name.GetStableHashCode()] = value; }
    public void Set(string name, long value) { values[name.GetStableHashCode()] = value; }
    public void Set(string name, float value) { values[name.GetStableHashCode()] = value; }
    public void Set(string name, bool value) { values[name.GetStableHashCode()] = value; }
    public void Set(string name, string value) { values[name.GetStableHashCode()] = value; }
    public void Set(int hash, bool value) { values[hash] = value; }

    public int GetInt(string name, int defaultValue = 0) { return Get(name.GetStableHashCode(), defaultValue); }
    public long GetLong(string name, long defaultValue = 0L) { return Get(name.GetStableHashCode(), defaultValue); }
    public float GetFloat(string name, float defaultValue = 0f) { return Get(name.GetStableHashCode(), defaultValue); }
    public string GetString(string name, string defaultValue = "") { return Get(name.GetStableHashCode(), defaultValue); }
    public bool GetBool(string name, bool defaultValue = false) { return Get(name.GetStableHashCode(), defaultValue); }
    public bool GetBool(int hash, bool defaultValue = false) { return Get(hash, defaultValue); }

    private T Get<T>(int hash, T defaultValue)
    {
        object v;
        return values.TryGetValue(hash, out v) && v is T ? (T)v : defaultValue;
    }
}

public class ZNetView : MonoBehaviour
{
    [NonSerialized] private ZDO m_zdo;

    /// <summary>
    /// Each view here gets a new ZDO that is empty and owned by the local peer. The game's view
    /// takes its ZDO from the network's object manager, with its saved values and its real owner.
    /// </summary>
    private void Awake()
    {
        m_zdo = new ZDO();
    }

    public bool IsValid() { return m_zdo != null && !destroyed; }
    public bool IsOwner() { return IsValid() && m_zdo.IsOwner(); }
    public ZDO GetZDO() { return m_zdo; }
    public void ClaimOwnership() { if (IsValid()) m_zdo.SetOwner(ZDO.LocalPeer); }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    /// <summary>
    /// The clock starts at this fixed date and follows only Time.time, so it starts over on each
    /// run; the game's clock is the world's saved network time.
    /// </summary>
    private static readonly DateTime start = new DateTime(2020, 1, 1);

    private void Awake() { instance = this; }

    /// <summary>The game clock: the stand-in's Time.time after a fixed start date.</summary>
    public DateTime GetTime() { return start.AddSeconds(Time.time); }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake() { instance = this; }

    public GameObject GetPrefab(string name)
    {
        foreach (GameObject p in m_prefabs)
            if (p != null && p.name == name) return p;
        return null;
    }

    /// <summary>
    /// Only the Unity object is destroyed here. The game's ZNetScene.Destroy also removes the
    /// object's ZDO for every peer.
    /// </summary>
    public void Destroy(GameObject go)
    {
        UnityEngine.Object.Destroy(go);
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    private void Awake() { instance = this; }

    public GameObject GetItemPrefab(string name)
    {
        foreach (GameObject p in m_items)
            if (p != null && p.name == name) return p;
        return null;
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    private readonly HashSet<string> m_globalKeys = new HashSet<string>();

    private void Awake() { instance = this; }

    public void SetGlobalKey(string name) { m_globalKeys.Add(name.ToLowerInvariant()); }
    public bool GetGlobalKey(string name) { return m_globalKeys.Contains(name.ToLowerInvariant()); }
}

public class Localization
{
    public static Localization instance = new Localization();

    private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();
    private string selected = "English";

    public void SetLanguage(string language) { selected = language; }

    public void AddWord(string language, string key, string text)
    {
        Dictionary<string, string> words;
        if (!languages.TryGetValue(language, out words)) languages[language] = words = new Dictionary<string, string>();
        words[key] = text;
    }

    /// <summary>Replaces each $token with the selected language's word (English where it has none).</summary>
    public string Localize(string text)
    {
        return Regex.Replace(text, @"\$([A-Za-z0-9_]+)", m =>
        {
            string key = m.Groups[1].Value;
            // A $KEY_ token gives just the name after the prefix here, while the game shows the
            // input bound to it.
            if (key.StartsWith("KEY_")) return key.Substring(4);
            string word;
            foreach (string language in new[] { selected, "English" })
            {
                Dictionary<string, string> words;
                if (languages.TryGetValue(language, out words) && words.TryGetValue(key, out word)) return word;
            }
            return m.Value;
        });
    }
}

public static class MessageHud
{
    public enum MessageType { TopLeft = 1, Center = 2 }
}

// Stand-in for the game's characters and status effects: Character (health, hits, messages), Humanoid
// (inventory), Player (the local player, consuming items, armour), HitData, SEMan, StatusEffect, SE_Stats.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public string m_name = "";
    public float m_health = 100f;
    /// <summary>The last message shown to this character.</summary>
    public string m_lastMessage;
    [NonSerialized] protected SEMan m_seman;

    protected virtual void Awake()
    {
        m_seman = new SEMan(this);
    }

    public SEMan GetSEMan() { return m_seman; }

    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        m_lastMessage = msg;
    }

    /// <summary>Applies a hit: its total damage comes off the health.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        m_health -= hit.GetTotalDamage();
    }
}

public class Humanoid : Character
{
    [NonSerialized] protected Inventory m_inventory = new Inventory();

    public Inventory GetInventory() { return m_inventory; }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    /// <summary>Each frame the status effects run their time.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        m_seman.Update(Time.deltaTime);
    }

    /// <summary>Eats or drinks one of the item: its consume effect starts.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool ConsumeItem(Inventory inventory, ItemDrop.ItemData item, bool checkWorldLevel = false)
    {
        if (item.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Consumable) return false;
        if (item.m_shared.m_consumeStatusEffect != null)
            m_seman.AddStatusEffect(item.m_shared.m_consumeStatusEffect, true);
        inventory.RemoveItem(item, 1);
        return true;
    }

    /// <summary>Armour of the worn equipment; the stand-in player wears none.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetBodyArmor()
    {
        return 0f;
    }

    /// <summary>Builds the piece: its requirements come out of the inventory, then a copy is placed in the world.</summary>
    public GameObject PlacePiece(Piece piece, Vector3 position, Quaternion rotation)
    {
        foreach (Piece.Requirement r in piece.m_resources)
            if (m_inventory.CountItems(r.m_resItem.m_itemData.m_shared.m_name) < r.m_amount) return null;
        foreach (Piece.Requirement r in piece.m_resources)
            m_inventory.RemoveItem(r.m_resItem.m_itemData.m_shared.m_name, r.m_amount);
        return UnityEngine.Object.Instantiate(piece.gameObject, position, rotation);
    }

    public static void GetPlayersInRange(Vector3 point, float range, List<Player> players)
    {
        // Only the players in the current world (a fresh host start forgets the earlier ones).
        foreach (Player p in UnityEngine.Object.FindObjectsByType<Player>(FindObjectsSortMode.None))
            if (Vector3.Distance(p.transform.position, point) < range) players.Add(p);
    }
}

public class HitData
{
    public DamageTypes m_damage;
    private Character m_attacker;

    public struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_fire, m_frost, m_poison, m_spirit;
    }

    public void SetAttacker(Character attacker) { m_attacker = attacker; }
    public Character GetAttacker() { return m_attacker; }

    public float GetTotalDamage()
    {
        DamageTypes d = m_damage;
        return d.m_damage + d.m_blunt + d.m_slash + d.m_pierce + d.m_fire + d.m_frost + d.m_poison + d.m_spirit;
    }

    public void ApplyModifier(float multiplier)
    {
        m_damage.m_damage *= multiplier;
        m_damage.m_blunt *= multiplier;
        m_damage.m_slash *= multiplier;
        m_damage.m_pierce *= multiplier;
        m_damage.m_fire *= multiplier;
        m_damage.m_frost *= multiplier;
        m_damage.m_poison *= multiplier;
        m_damage.m_spirit *= multiplier;
    }
}

public class SEMan
{
    private readonly Character m_character;
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public SEMan(Character character) { m_character = character; }

    public List<StatusEffect> GetStatusEffects() { return m_statusEffects; }

    /// <summary>Starts a copy of the effect; one of the same name already running is returned instead.</summary>
    public StatusEffect AddStatusEffect(StatusEffect statusEffect, bool resetTime = false)
    {
        StatusEffect active = GetStatusEffect(statusEffect.NameHash());
        if (active != null)
        {
            if (resetTime) active.ResetTime();
            return active;
        }
        StatusEffect copy = UnityEngine.Object.Instantiate(statusEffect);
        copy.name = statusEffect.name;
        copy.ResetTime();
        copy.m_character = m_character;
        m_statusEffects.Add(copy);
        return copy;
    }

    public StatusEffect GetStatusEffect(int nameHash)
    {
        foreach (StatusEffect se in m_statusEffects)
            if (se.NameHash() == nameHash) return se;
        return null;
    }

    /// <summary>Runs the effects' time and drops those whose m_ttl has passed.</summary>
    public void Update(float dt)
    {
        foreach (StatusEffect se in m_statusEffects.ToArray())
        {
            se.m_time += dt;
            if (se.IsDone()) m_statusEffects.Remove(se);
        }
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;
    public float m_ttl;
    [NonSerialized] public float m_time;
    [NonSerialized] public Character m_character;

    public int NameHash() { return name.GetStableHashCode(); }
    public void ResetTime() { m_time = 0f; }
    public float GetRemaningTime() { return m_ttl - m_time; }
    public bool IsDone() { return m_ttl > 0f && m_time >= m_ttl; }

    public virtual string GetTooltipString() { return m_tooltip; }
}

public class SE_Stats : StatusEffect
{
    public float m_speedModifier;
    public float m_staminaRegenMultiplier = 1f;
    public float m_eitrRegenMultiplier = 1f;
    public float m_healthRegenMultiplier = 1f;
    public float m_attackStaminaUseModifier;
    public float m_addMaxCarryWeight;

    /// <summary>The tooltip with a line for each stat that differs from no change.</summary>
    public override string GetTooltipString()
    {
        string text = m_tooltip;
        text += Line("$se_speed", m_speedModifier * 100f, "%");
        text += Line("$se_staminaregen", (m_staminaRegenMultiplier - 1f) * 100f, "%");
        text += Line("$se_eitrregen", (m_eitrRegenMultiplier - 1f) * 100f, "%");
        text += Line("$se_healthregen", (m_healthRegenMultiplier - 1f) * 100f, "%");
        text += Line("$se_attackstamina", m_attackStaminaUseModifier * 100f, "%");
        text += Line("$se_max_carryweight", m_addMaxCarryWeight, "");
        return text;
    }

    private static string Line(string token, float value, string unit)
    {
        if (Mathf.Abs(value) < 0.01f) return "";
        return "\n" + token + ": <color=orange>" + (value > 0f ? "+" : "") + Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture) + unit + "</color>";
    }
}

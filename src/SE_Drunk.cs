/*
 * Status effect whose tooltip adds DamageResist, clamped to 0..1, as damage-taken reduction; 1.4
 * shows as -100%.
 */
using UnityEngine;


namespace SapStationMod
{
    public class SE_Drunk : SE_Stats
    {
        public override string GetTooltipString()
        {
            return base.GetTooltipString() + "\n$sapstation_tt_damage_taken: <color=orange>-" + Mathf.RoundToInt(Mathf.Clamp01(DrunkFeature.DamageResist.Value) * 100f) + "%</color>";
        }
    }
}

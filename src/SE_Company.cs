/*
 * Status effect whose tooltip appends the configured CompanyDamage value as a damage-dealt bonus,
 * so 0.15 shows as +15%.
 */
using HarmonyLib;
using UnityEngine;


namespace SapStationMod
{
    public class SE_Company : SE_Stats
    {
        public override string GetTooltipString()
        {
            return base.GetTooltipString() +
                   "\n$sapstation_tt_damage_dealt: <color=orange>+" + Mathf.RoundToInt(DrunkFeature.CompanyDamage.Value * 100f) + "%</color>";
        }
    }
}

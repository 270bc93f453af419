/*
 * Status effect that adds nothing to the base SE_Stats behaviour.
 */
using HarmonyLib;
using UnityEngine;


namespace SapStationMod
{
    public class SE_Hangover : SE_Stats
    {

    }
}

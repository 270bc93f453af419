using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace SapStationMod
{
    internal static partial class BeerFeature
    {
        private const string EffectCategory = "SapStationBeer";

        public static ConfigEntry<bool> Enabled;
        public static ConfigEntry<int> BeersPerBase;
        public static ConfigEntry<float> Duration;
        public static ConfigEntry<string> BaseStation;

        /// <summary>
        /// Reflection handles into the game's status-effect handling, cached in static fields so
        /// the lookup state persists between calls.
        /// </summary>
        private static MethodInfo getEffects;
        private static FieldInfo effectsField;
        private static bool effectsResolved;
        private static bool fieldsLogged;
    }
}

// Stand-in for the game starting with BepInEx and Jotunn: it creates the game's singletons and vanilla
// content, loads the plug-ins as BepInEx does (their Awake runs on AddComponent), raises Jotunn's
// vanilla-prefabs event, and puts the local player into the world. Step runs the game clock.
using System;
using BepInEx;
using BepInEx.Bootstrap;
using Jotunn.Managers;
using UnityEngine;

public static class Host
{
    /// <summary>Starts the game with the plug-ins loaded in the given order; returns the local player.</summary>
    public static Player Start(string configFolder, params Type[] plugins)
    {
        Engine.Reset();
        Localization.instance = new Localization();
        Chainloader.PluginInfos.Clear();
        PrefabManager.Reset();
        Paths.ConfigPath = configFolder;

        GameObject game = new GameObject("_GameMain");
        game.AddComponent<ZNet>();
        game.AddComponent<ZNetScene>();
        game.AddComponent<ObjectDB>();
        game.AddComponent<ZoneSystem>();
        Vanilla.Create();

        GameObject manager = new GameObject("BepInEx_Manager");
        foreach (Type plugin in plugins)
            Chainloader.Register((BaseUnityPlugin)manager.AddComponent(plugin));
        PrefabManager.RaiseVanillaPrefabsAvailable();

        Player player = new GameObject("Player").AddComponent<Player>();
        player.gameObject.AddComponent<ZNetView>();
        new GameObject("Main Camera").AddComponent<Camera>();
        Player.m_localPlayer = player;
        return player;
    }

    /// <summary>Runs the game clock for the given seconds.</summary>
    public static void Step(float seconds)
    {
        Engine.Step(seconds);
    }

    /// <summary>Places a copy of a registered prefab in the world, where it starts.</summary>
    public static GameObject Place(string prefabName, Vector3 position)
    {
        return UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab(prefabName), position, Quaternion.identity);
    }
}

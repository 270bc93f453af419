using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Logging;
using HarmonyLib;
using SapStationMod;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the mod through the stand-in host, as the start (example/) does.</summary>
public static class ModHost
{
    public static string ConfigFolder;

    /// <summary>Starts with a fresh config folder; each setting is "Section/Key = value", written to the file first.</summary>
    public static Player Start(params string[] settings)
    {
        return Start(true, settings);
    }

    public static Player Start(bool seedBed, params string[] settings)
    {
        new Harmony(Plugin.PluginGUID).UnpatchAll(Plugin.PluginGUID);
        ManualLogSource.Lines.Clear();
        ConfigFolder = Path.Combine(Path.GetTempPath(), "SapStationModTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(ConfigFolder);
        if (settings.Length > 0)
            File.WriteAllLines(ConfigFile, settings.Select(s => s.Split('/', 2)).GroupBy(s => s[0])
                .SelectMany(g => new[] { "[" + g.Key + "]" }.Concat(g.Select(s => s[1]))));
        Type[] plugins = seedBed ? new[] { typeof(SeedBed.Plugin), typeof(Plugin) } : new[] { typeof(Plugin) };
        return Host.Start(ConfigFolder, plugins);
    }

    public static string ConfigFile { get { return Path.Combine(ConfigFolder, Plugin.PluginGUID + ".cfg"); } }

    /// <summary>Gives the player an amount of a registered item.</summary>
    public static void Give(Player player, string item, int amount)
    {
        player.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab(item), amount);
    }

    public static int Count(Player player, string item)
    {
        return player.GetInventory().GetAllItems().Where(i => i.m_dropPrefab.name == item).Sum(i => i.m_stack);
    }

    /// <summary>Stacks of the item lying in the world.</summary>
    public static List<ItemDrop> Dropped(string item)
    {
        return UnityEngine.Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None).Where(d => d.name == item + "(Clone)").ToList();
    }

    public static Recipe RecipeOf(string item)
    {
        return ObjectDB.instance.m_recipes.SingleOrDefault(r => r.m_item.name == item);
    }

    /// <summary>A recipe's resources as "Item:amount, ...".</summary>
    public static string Needs(Recipe r)
    {
        return string.Join(", ", r.m_resources.Select(q => q.m_resItem.name + ":" + q.m_amount));
    }

    public static bool Logged(string text)
    {
        return ManualLogSource.Lines.Any(l => l.Contains(text));
    }
}

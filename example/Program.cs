// The start: the stand-in host loads the game's content, SeedBed and the mod as the game with BepInEx
// and Jotunn would, then this prints what the mod registered.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // The first argument, if given, is the config folder. Otherwise a SapStationMod/config
        // folder under the system temp path is used, and the config file is looked up in that same
        // folder below.
        string configFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "SapStationMod", "config");
        Host.Start(configFolder, typeof(SeedBed.Plugin), typeof(SapStationMod.Plugin));

        string configFile = Path.Combine(configFolder, SapStationMod.Plugin.PluginGUID + ".cfg");
        Console.WriteLine("Config file: " + configFile);
        // Only section headers are listed, so a line "[Drunk]" becomes "Drunk". ReadAllLines
        // throws if the file does not exist.
        Console.WriteLine("  sections: " + string.Join(", ", File.ReadAllLines(configFile).Where(l => l.StartsWith("[")).Select(l => l.Trim('[', ']'))));

        foreach (string table in new[] { "_HammerPieceTable", "_CultivatorPieceTable" })
        {
            Console.WriteLine("Pieces in " + table + ":");
            foreach (GameObject prefab in ZNetScene.instance.GetPrefab(table).GetComponent<PieceTable>().m_pieces)
            {
                Piece piece = prefab.GetComponent<Piece>();
                // A piece's station is printed only when it has one, followed by its cost as
                // prefab:amount pairs.
                Console.WriteLine("  " + prefab.name + " (" + Localization.instance.Localize(piece.m_name) + ", " + piece.m_category +
                                  (piece.m_craftingStation != null ? ", at " + piece.m_craftingStation.name : "") + "): " + Cost(piece.m_resources));
            }
        }

        Console.WriteLine("Items with their recipes:");
        foreach (Recipe recipe in ObjectDB.instance.m_recipes)
            Console.WriteLine("  " + recipe.m_item.name + " (" + Localization.instance.Localize(recipe.m_item.m_itemData.m_shared.m_name) + ") at " +
                              (recipe.m_craftingStation != null ? recipe.m_craftingStation.name : "hand") + " level " + recipe.m_minStationLevel + ": " + Cost(recipe.m_resources));

        Console.WriteLine("Fermenter conversions:");
        foreach (Fermenter.ItemConversion c in ZNetScene.instance.GetPrefab("fermenter").GetComponent<Fermenter>().m_conversion)
            Console.WriteLine("  " + c.m_from.name + " -> " + c.m_producedItems + " x " + c.m_to.name);

        Console.WriteLine("Status effects:");
        foreach (StatusEffect se in ObjectDB.instance.m_StatusEffects)
            Console.WriteLine("  " + se.name + " (" + Localization.instance.Localize(se.m_name) + ", " + se.m_ttl + " s)");
        return 0;
    }

    private static string Cost(Piece.Requirement[] resources)
    {
        // Each requirement becomes the prefab name, a colon and the amount, for example "Stone:20,
        // Wood:10". An empty array gives an empty string.
        return string.Join(", ", resources.Select(r => r.m_resItem.name + ":" + r.m_amount));
    }
}

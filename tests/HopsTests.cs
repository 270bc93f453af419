/*
 * Checks the Hops crop: its trader sale behind a global key, the cultivator sapling that grows
 * into a pickable, and the clamping of grow time and yield. It also covers the optional SeedBed
 * integration for both property-based and field-based conversion records, and that nothing is
 * patched when it is switched off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using SeedBed.Functions;
using UnityEngine;
using Xunit;

public class HopsTests
{
    static Trader PlaceTrader(string name)
    {
        // The trader is stepped one second after placement before being returned, so callers query
        // it after simulation has run.
        Trader t = Host.Place(name, Vector3.zero).GetComponent<Trader>();
        Host.Step(1f);
        return t;
    }

    static int HopsOnSale(Trader t)
    {
        // This counts only items currently available, whereas m_items lists every entry.
        return t.GetAvailableItems().Count(i => i.m_prefab.name == "Hops");
    }

    [Fact]
    public void BogWitchSellsHopsOnceAfterTheKey()
    {
        ModHost.Start();
        Trader witch = PlaceTrader("BogWitch");
        // Start is invoked a second time, and m_items must still hold one Hops entry, so repeated
        // starts add no duplicate.
        AccessTools.Method(typeof(Trader), "Start").Invoke(witch, null);
        Assert.Equal(1, witch.m_items.Count(i => i.m_prefab.name == "Hops"));
        Assert.Equal(0, HopsOnSale(witch));
        ZoneSystem.instance.SetGlobalKey("defeated_dragon");
        // Once defeated_dragon is set, Hops goes on sale at 500.
        Assert.Equal(500, witch.GetAvailableItems().Single(i => i.m_prefab.name == "Hops").m_price);
        Assert.DoesNotContain(PlaceTrader("Haldor").m_items, i => i.m_prefab.name == "Hops");
    }

    [Fact]
    public void EmptyKeySellsAtOnce()
    {
        ModHost.Start("Hops/RequiredGlobalKey = ");
        // An empty key removes the gate, so Hops is on sale at once.
        Assert.Equal(1, HopsOnSale(PlaceTrader("BogWitch")));
    }

    [Fact]
    public void PlantGrowsIntoPickableThatGivesYieldAndGoes()
    {
        Player player = ModHost.Start("Hops/Yield = 3");
        GameObject sapling = ZNetScene.instance.GetPrefab("sapling_sapstation_hops");
        Assert.Contains(sapling, ZNetScene.instance.GetPrefab("_CultivatorPieceTable").GetComponent<PieceTable>().m_pieces);
        // Placement fails without Hops in the inventory. With 2 given it succeeds and uses one,
        // leaving 1.
        Assert.Null(player.PlacePiece(sapling.GetComponent<Piece>(), Vector3.zero, Quaternion.identity));
        ModHost.Give(player, "Hops", 2);
        Assert.NotNull(player.PlacePiece(sapling.GetComponent<Piece>(), Vector3.zero, Quaternion.identity));
        Assert.Equal(1, ModHost.Count(player, "Hops"));
        // No pickable exists at 1490 seconds, and exactly one does by 2010, so the plant grows in
        // between.
        Host.Step(1490f);
        Assert.Empty(Object.FindObjectsByType<Pickable>(FindObjectsSortMode.None));
        Host.Step(520f);
        Pickable hops = Object.FindObjectsByType<Pickable>(FindObjectsSortMode.None).Single();
        Assert.Equal("Pickable_Hops(Clone)", hops.name);
        Assert.True(hops.Interact(player, false, false));
        // The yield of 3 is added to the 1 left over, giving 4.
        Assert.Equal(4, ModHost.Count(player, "Hops"));
        Host.Step(4f);
        // Unity's overloaded == treats a destroyed object as null, so this checks the pickable was
        // removed within 4 seconds, which Assert.Null would not see.
        Assert.True(hops == null);
    }

    [Fact]
    public void GrowTimeAndYieldAreKeptSane()
    {
        ModHost.Start("Hops/GrowTimeMin = 100", "Hops/GrowTimeMax = 50", "Hops/Yield = 0");
        Plant plant = ZNetScene.instance.GetPrefab("sapling_sapstation_hops").GetComponent<Plant>();
        Assert.Equal("$piece_sapstation_hops", plant.m_name);
        // A minimum of 100 and a maximum of 50 give 100 for both, so the maximum is raised to the
        // minimum. A yield of 0 becomes 1.
        Assert.Equal(100f, plant.m_growTime);
        Assert.Equal(100f, plant.m_growTimeMax);
        Assert.Equal(1, plant.m_grownPrefabs.Single().GetComponent<Pickable>().m_amount);
    }

    [Fact]
    public void SeedBedGetsOneHopsConversion()
    {
        Player player = ModHost.Start("Hops/SeedBedSeedAmount = 2", "Hops/SeedBedProduced = 4", "Debug/LogProduction = true");
        Germination bed = new GameObject("bed").AddComponent<Germination>();
        bed.SetConversion("Hops");
        bed.SetConversion("Carrot");
        // SetConversion also runs for Carrot, and Single expects exactly one Hops record.
        var conv = SeedBed.Plugin._itemConversions.Single(c => c.m_from == "Hops");
        Assert.Equal(2, conv.m_seedAmount);
        Assert.Equal(4, conv.m_producedItems);

        ModHost.Give(player, "Hops", 5);
        ItemDrop.ItemData stack = player.GetInventory().GetAllItems().Single();
        // Adding the full stack of 5 takes the seed amount of 2, leaving 3.
        Assert.True(bed.AddItem(player, stack, stack.m_stack));
        Assert.Equal(3, ModHost.Count(player, "Hops"));
        bed.DelayedTap();
        Assert.Equal(4, ModHost.Dropped("Hops").Sum(d => d.m_itemData.m_stack));
        // These lines are logged because Debug/LogProduction is on.
        Assert.True(ModHost.Logged("SeedBed AddItem: предмет=Hops, прийнято=True, потрібно=5, стек 5 -> 3"));
        Assert.True(ModHost.Logged("SeedBed збір: предмет=Hops, запис знайдено=True, видати=4"));
    }

    // A SeedBed build whose conversion record keeps its members as fields.
    public class FieldConversion { public string m_from, m_to; public int m_seedAmount, m_producedItems; }
    /// <summary>
    /// The static list lives across tests, and Assert.Single expects only the field-record test to
    /// add to it.
    /// </summary>
    public static List<FieldConversion> FieldConversions = new List<FieldConversion>();

    [Fact]
    public void SeedBedRecordWithFieldsGetsHops()
    {
        ModHost.Start("Hops/SeedBedSeedAmount = 2", "Hops/SeedBedProduced = 4");
        System.Type compat = typeof(SapStationMod.Plugin).Assembly.GetType("SapStationMod.SeedBedCompat");
        // Points the compat class's private static listField and convType at this list and type,
        // so the conversion is written through fields.
        compat.GetField("listField", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(HopsTests).GetField(nameof(FieldConversions)));
        compat.GetField("convType", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(FieldConversion));
        new GameObject("bed").AddComponent<Germination>().SetConversion("Hops");
        FieldConversion conv = Assert.Single(FieldConversions);
        // m_to is also Hops, so the bed turns hops into more hops.
        Assert.Equal(("Hops", "Hops", 2, 4), (conv.m_from, conv.m_to, conv.m_seedAmount, conv.m_producedItems));
    }

    [Fact]
    public void ChangeColorLeavesHopsBedsAlone()
    {
        ModHost.Start();
        GameObject hopsBed = Bed(), otherBed = Bed();
        Host.Place("Pickable_Hops", Vector3.zero).transform.SetParent(hopsBed.transform, false);
        Helper.ChangeColor(hopsBed);
        Helper.ChangeColor(otherBed);
        // The bed with a Pickable_Hops child keeps its white color, while the other bed is
        // recolored.
        Assert.Equal(Color.white, hopsBed.GetComponent<MeshRenderer>().sharedMaterial.color);
        Assert.NotEqual(Color.white, otherBed.GetComponent<MeshRenderer>().sharedMaterial.color);
    }

    static GameObject Bed()
    {
        GameObject bed = new GameObject("bed");
        // A white Standard material gives a known starting color to compare against.
        bed.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.white };
        return bed;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true, "Hops/SeedBedIntegration = false")]
    [InlineData(true, "Hops/Enabled = false")]
    public void SeedBedIsNotPatchedWhenOff(bool seedBed, params string[] settings)
    {
        // The flag is passed to ModHost.Start ahead of the settings. With InlineData(false), the
        // settings array is empty.
        ModHost.Start(seedBed, settings);
        Patches info = Harmony.GetPatchInfo(AccessTools.Method(typeof(Germination), "SetConversion"));
        // Either no patch info or no prefixes counts as unpatched.
        Assert.True(info == null || info.Prefixes.Count == 0);
    }

    [Fact]
    public void HopsOffMeansNoHops()
    {
        ModHost.Start("Hops/Enabled = false", "Hops/RequiredGlobalKey = ");
        Assert.Null(ObjectDB.instance.GetItemPrefab("Hops"));
        Assert.Null(ZNetScene.instance.GetPrefab("Pickable_Hops"));
        Assert.Null(ZNetScene.instance.GetPrefab("sapling_sapstation_hops"));
        // The key is emptied so the sale would not be gated, which shows the Enabled switch alone
        // removes Hops from sale.
        Assert.Equal(0, HopsOnSale(PlaceTrader("BogWitch")));
    }
}

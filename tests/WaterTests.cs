/*
 * Covers the well piece: its hammer registration and cost, water accruing over simulated time up
 * to a maximum, and taking all of it as dropped items. It also checks that the Water/Enabled
 * switch removes both the piece and its water item. Each test starts the mod with its own
 * settings, and PlaceWell steps past the first tick so accrual starts there.
 */
using System.Linq;
using SapStationMod;
using UnityEngine;
using Xunit;

public class WaterTests
{
    static WaterWell PlaceWell()
    {
        WaterWell well = Host.Place("piece_sapstation_well", Vector3.zero).GetComponent<WaterWell>();
        Host.Step(3f); // Start, then the first Tick stamps the time
        return well;
    }

    [Fact]
    public void WellIsBuiltWithItsCost()
    {
        ModHost.Start();
        // Like the station, the well is a crafting piece in the hammer table, with no Container
        // and with a water mesh under WellModel.
        GameObject prefab = ZNetScene.instance.GetPrefab("piece_sapstation_well");
        Assert.Contains(prefab, ZNetScene.instance.GetPrefab("_HammerPieceTable").GetComponent<PieceTable>().m_pieces);
        Piece piece = prefab.GetComponent<Piece>();
        Assert.Equal(Piece.PieceCategory.Crafting, piece.m_category);
        Assert.Equal(new[] { "Stone:20", "Wood:10" }, piece.m_resources.Select(r => r.m_resItem.name + ":" + r.m_amount));
        Assert.Null(prefab.GetComponent<Container>());
        Assert.NotNull(prefab.transform.Find("WellModel/WellWater"));
        // The piece name is localized in English and Ukrainian.
        Assert.Equal("Well", Localization.instance.Localize(piece.m_name));
        Localization.instance.SetLanguage("Ukrainian");
        Assert.Equal("Колодязь", Localization.instance.Localize(piece.m_name));
    }

    [Fact]
    public void WellAccruesWaterUpToMax()
    {
        // At 10 seconds a water, 21 seconds give 2, and the count then stops at MaxWater 3.
        ModHost.Start("Water/SecondsPerWater = 10", "Water/MaxWater = 3");
        WaterWell well = PlaceWell();
        Host.Step(21f);
        Assert.Contains("Water: 2 / 3", well.GetHoverText());
        Assert.Contains("Take water", well.GetHoverText());
        Host.Step(100f);
        Assert.Contains("Water: 3 / 3", well.GetHoverText());
    }

    [Fact]
    public void LeftoverTimeCountsTowardTheNextWater()
    {
        // Ticks come every 2 s: with 3 s a water, 18 s give 6 only if each leftover second is kept.
        ModHost.Start("Water/SecondsPerWater = 3");
        WaterWell well = PlaceWell();
        Host.Step(18f);
        // 20 is the default maximum.
        Assert.Contains("Water: 6 / 20", well.GetHoverText());
    }

    [Fact]
    public void TakingDropsAllWaterAndRestarts()
    {
        Player player = ModHost.Start("Water/SecondsPerWater = 3");
        WaterWell well = PlaceWell();
        Host.Step(18f);
        // Taking drops the whole count as SapStationWater items and empties the well.
        Assert.True(well.Interact(player, false, false));
        Assert.Equal(6, ModHost.Dropped("SapStationWater").Sum(d => d.m_itemData.m_stack));
        Assert.Equal("Water taken: 6", player.m_lastMessage);
        Host.Step(2f);
        Assert.Contains("Water: 0 / 20", well.GetHoverText());
        // The take prompt is hidden while the well is empty, and a second take only sets a
        // message.
        Assert.DoesNotContain("Take water", well.GetHoverText());
        well.Interact(player, false, false);
        Assert.Equal("The well is empty", player.m_lastMessage);
    }

    [Fact]
    public void WaterOffMeansNoWell()
    {
        // Disabling water registers neither the well piece nor its item.
        ModHost.Start("Water/Enabled = false");
        Assert.Null(ZNetScene.instance.GetPrefab("piece_sapstation_well"));
        Assert.Null(ObjectDB.instance.GetItemPrefab("SapStationWater"));
    }
}

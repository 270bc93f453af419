/*
 * Exercises the sap station end to end. Each test starts the mod with its own config overrides,
 * places the piece and advances simulated time with Host.Step. It then checks the station's ZDO
 * keys, the player's last message, inventory counts, dropped items and the custom model's
 * children. Keys such as sapstation_berries, sapstation_stored, sapstation_frac and
 * sapstation_level are read to check results, and some are written directly to set up states that
 * would otherwise need long runs.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using SapStationMod;
using UnityEngine;
using Xunit;

public class StationTests
{
    /// <summary>
    /// Shortens a production cycle to ten seconds so tests can count cycles; for example, 22
    /// seconds of stepping covers two of them.
    /// </summary>
    const string Fast = "Production/SapSecondsPerCycle = 10";

    /// <summary>
    /// Starts the mod with the given settings, places the station at the origin and steps three
    /// seconds so placement has settled before the test acts; the player from Start comes back
    /// through the out parameter.
    /// </summary>
    static SapStation Place(out Player player, params string[] settings)
    {
        player = ModHost.Start(settings);
        SapStation station = Host.Place(Plugin.PrefabName, Vector3.zero).GetComponent<SapStation>();
        Host.Step(3f);
        return station;
    }

    /// <summary>
    /// Returns the station's networked data object, where its berries, stored sap, fraction and
    /// level live.
    /// </summary>
    static ZDO Zdo(SapStation s) { return s.GetComponent<ZNetView>().GetZDO(); }

    /// <summary>
    /// First throws when the player carries no stack of that prefab, so tests give the item before
    /// calling this.
    /// </summary>
    static ItemDrop.ItemData Stack(Player p, string item)
    {
        return p.GetInventory().GetAllItems().First(i => i.m_dropPrefab.name == item);
    }

    [Fact]
    public void LoadWritesEverySectionPatchesAndRegistersBothLanguages()
    {
        // The player is discarded; only the config file, the patch and the hover text are checked.
        SapStation station = Place(out _);
        // Keeps only the section header lines of the written file; every listed section must be
        // present even though no value in most of them was set.
        string[] sections = File.ReadAllLines(ModHost.ConfigFile).Where(l => l.StartsWith("[")).ToArray();
        foreach (string s in new[] { "Production", "Debug", "Building", "Visual", "Feeding", "Upgrades", "Audio", "Food", "Hops" })
            Assert.Contains("[" + s + "]", sections);
        // A postfix on Trader.Start must be registered under the plugin's GUID.
        Assert.Contains(Harmony.GetPatchInfo(AccessTools.Method(typeof(Trader), "Start")).Postfixes, p => p.owner == Plugin.PluginGUID);
        // x0.5 is the level 1 yield, the same 0.5 sap a berry that the production test relies on.
        Assert.StartsWith("Home Sap Station\nLevel: 1/3 (x0.5)", station.GetHoverText());
        // The same station's hover text changes with the language and is not placed again, so the
        // text is built on each call.
        Localization.instance.SetLanguage("Ukrainian");
        Assert.StartsWith("Домашня станція соку\nРівень: 1/3", station.GetHoverText());
    }

    [Fact]
    public void OldDefaultsAreMigratedAndSavedEditedValuesStayAndYieldsAreClamped()
    {
        // The first start supplies values that match old defaults, and the file is rewritten to
        // the current ones; 1.5 and 2 for the yields become 0.7 and 1.
        ModHost.Start("Building/Recipe = YggdrasilWood:20, Sap:10, Iron:10", "Feeding/MaxBerries = 20",
            "Upgrades/Level2Yield = 1.5", "Upgrades/Level3Yield = 2");
        string text = File.ReadAllText(ModHost.ConfigFile);
        Assert.Contains("Recipe = HelmetRootCrown:1, YggdrasilWood:60, Sap:100, Iron:40, Eitr:20, Carapace:15", text);
        Assert.Contains("MaxBerries = 50", text);
        Assert.Contains("Level2Yield = 0.7", text);
        Assert.Contains("Level3Yield = 1", text);

        // The second start supplies values that differ from the migrated ones, and they stay,
        // including the recipe's uneven spacing; Level3Yield 50 is clamped to 10 when read.
        ModHost.Start("Building/Recipe = YggdrasilWood:20,Sap:10, Iron:10", "Feeding/MaxBerries = 30",
            "Upgrades/Level2Yield = 1.5", "Upgrades/Level3Yield = 50");
        Assert.Equal(30, Plugin.MaxBerries.Value);
        Assert.Equal(1.5f, Plugin.Level2Yield.Value);
        Assert.Equal(10f, Plugin.Level3Yield.Value);
        Assert.Contains("Recipe = YggdrasilWood:20,Sap:10, Iron:10", File.ReadAllText(ModHost.ConfigFile));
    }

    [Fact]
    public void ThePieceIsInTheHammerWithTheCustomModelAndStartsOnlyWhenPlaced()
    {
        // Bogus has no amount and Iron:x has no number; both are dropped and the valid entries
        // keep their order.
        ModHost.Start("Building/Recipe = Sap:5, Bogus, Iron:x, Wood:2");
        GameObject prefab = ZNetScene.instance.GetPrefab(Plugin.PrefabName);
        Assert.Contains(prefab, ZNetScene.instance.GetPrefab("_HammerPieceTable").GetComponent<PieceTable>().m_pieces);
        Piece piece = prefab.GetComponent<Piece>();
        Assert.Equal(Piece.PieceCategory.Crafting, piece.m_category);
        Assert.Equal("piece_artisanstation", piece.m_craftingStation.name);
        Assert.Equal(new[] { "Sap:5", "Wood:2" }, piece.m_resources.Select(r => r.m_resItem.name + ":" + r.m_amount));
        // The rejected entry is logged with its leading space, as it came out of the comma list.
        Assert.True(ModHost.Logged("Невірний запис рецепта: ' Bogus'"));
        Assert.NotNull(prefab.GetComponent<SapStation>());
        // The station keeps its own state in the ZDO and adds no Container.
        Assert.Null(prefab.GetComponent<Container>());
        Transform model = prefab.transform.Find("CustomModel");
        Assert.NotNull(model.Find("PressMover"));
        Assert.NotNull(model.Find("PressSap"));
        Assert.NotNull(model.GetComponent<StationAnimator>());
        // Counts only direct children of the model: three level studs, 18 fruit and 4 sap layers,
        // whose visibility the look test checks.
        string[] names = model.Cast<Transform>().Select(t => t.name).ToArray();
        Assert.Equal(3, names.Count(n => n == "LevelStud"));
        Assert.Equal(18, names.Count(n => n == "Fruit"));
        Assert.Equal(4, names.Count(n => n == "BarrelSap"));
        Assert.Equal(3, prefab.GetComponents<BoxCollider>().Length);

        // The prefab never gets a valid ZNetView. Only the placed instance does, and it stamps
        // sapstation_last within five seconds.
        Host.Step(5f);
        Assert.False(prefab.GetComponent<ZNetView>().IsValid());
        GameObject placed = Host.Place(Plugin.PrefabName, Vector3.zero);
        Host.Step(5f);
        Assert.True(placed.GetComponent<ZNetView>().IsValid());
        Assert.NotEqual(0L, placed.GetComponent<ZNetView>().GetZDO().GetLong("sapstation_last"));
    }

    [Fact]
    public void WithoutTheCustomModelTheSapCollectorIsGraftedWithoutScripts()
    {
        // With the custom model off, the sap collector's look is copied under SapModel. Every
        // MonoBehaviour is stripped while its meshes are kept, and the piece borrows the sap
        // collector's icon.
        ModHost.Start("Visual/UseCustomModel = false");
        GameObject prefab = ZNetScene.instance.GetPrefab(Plugin.PrefabName);
        Transform graft = prefab.transform.Find("SapModel");
        Assert.Null(prefab.transform.Find("CustomModel"));
        Assert.Empty(graft.GetComponentsInChildren<MonoBehaviour>(true));
        Assert.NotEmpty(graft.GetComponentsInChildren<MeshRenderer>(true));
        Assert.Equal("piece_sapcollector_icon", prefab.GetComponent<Piece>().m_icon.name);
    }

    [Fact]
    public void ShiftEFeedsEveryBerryStackUpToTheRoomLeft()
    {
        // The room left is 40. All 30 raspberries go first, then 10 of the 20 cloudberries, and
        // sap is left alone because it is not a berry.
        SapStation station = Place(out Player player, "Feeding/MaxBerries = 40");
        // The third argument true is the Shift+E feed. With no berries it only sets a message.
        station.Interact(player, false, true);
        Assert.Equal("You have no berries", player.m_lastMessage);
        ModHost.Give(player, "Raspberry", 30);
        ModHost.Give(player, "Cloudberry", 20);
        ModHost.Give(player, "Sap", 5);
        station.Interact(player, false, true);
        // The message reports the total taken across stacks, not each stack.
        Assert.Equal("Added berries: 40", player.m_lastMessage);
        Assert.Equal(40, Zdo(station).GetInt("sapstation_berries"));
        Assert.Equal(10, ModHost.Count(player, "Cloudberry"));
        Assert.Equal(5, ModHost.Count(player, "Sap"));
        // A full store takes nothing more and says so.
        station.Interact(player, false, true);
        Assert.Equal("Berry storage is full", player.m_lastMessage);
    }

    [Fact]
    public void UsingABerryFromTheHotbarAddsThatStackOnly()
    {
        SapStation station = Place(out Player player);
        ModHost.Give(player, "Raspberry", 7);
        ModHost.Give(player, "Blueberries", 9);
        // UseItem feeds only the chosen stack, all 9 blueberries, and leaves the raspberries in
        // the inventory.
        Assert.True(station.UseItem(player, Stack(player, "Blueberries")));
        Assert.Equal(9, Zdo(station).GetInt("sapstation_berries"));
        Assert.Equal(7, ModHost.Count(player, "Raspberry"));
        // The feeding sound shows up as a spawned clone object in the scene.
        Assert.Contains(Object.FindObjectsByType<Transform>(FindObjectsSortMode.None), t => t.name == "sfx_fermenter_add(Clone)");
    }

    [Fact]
    public void ProductionTurnsBerriesIntoSapKeepingFractionsAndWaitsWithoutBerries()
    {
        SapStation station = Place(out Player player, Fast);
        Assert.Contains("Needs berries to work", station.GetHoverText());
        // Without berries, 60 seconds of production yield nothing.
        Host.Step(60f);
        Assert.Equal(0, Zdo(station).GetInt("sapstation_stored"));
        ModHost.Give(player, "Raspberry", 3);
        station.Interact(player, false, true);
        Host.Step(22f);
        // two cycles at 0.5 sap a berry: 1 sap, nothing left over
        Assert.Equal(1, Zdo(station).GetInt("sapstation_stored"));
        Assert.Equal(1, Zdo(station).GetInt("sapstation_berries"));
        // The third cycle eats the last berry. Its half sap is kept in sapstation_frac rather than
        // rounded away.
        Host.Step(10f);
        Assert.Equal(1, Zdo(station).GetInt("sapstation_stored"));
        Assert.Equal(0.5f, Zdo(station).GetFloat("sapstation_frac"), 3);
        // With no berries left, the fraction waits and nothing more is stored.
        Host.Step(60f);
        Assert.Equal(0, Zdo(station).GetInt("sapstation_berries"));
        string hover = station.GetHoverText();
        // 25 is the level 1 sap capacity and 50 the default berry capacity.
        Assert.Contains("Sap: 1 / 25", hover);
        Assert.Contains("Berries: 0 / 50", hover);
        Assert.Contains("[<color=yellow><b>Use</b></color>] Collect sap", hover);
        // The default level 2 cost is refined eitr, carapace and sap.
        Assert.Contains("Upgrade to level 2: 20 Refined eitr, 10 Carapace, 50 Sap", hover);
    }

    [Fact]
    public void ProductionIsCappedAndTheUpgradeCostSkipsMalformedEntries()
    {
        // Level2Cost holds an entry without an amount, a zero amount and a spaced amount. Only
        // Eitr:2 and Wood:3 survive, and the cost line ends there.
        SapStation station = Place(out Player player, Fast, "Production/MaxStored = 4", "Upgrades/Level1Yield = 0.7",
            "Upgrades/Level2Cost = Eitr:2, Bogus, Sap:0, Wood: 3");
        Assert.Contains("Upgrade to level 2: 2 Refined eitr, 3 Wood\n", station.GetHoverText());
        ModHost.Give(player, "Raspberry", 50);
        station.Interact(player, false, true);
        Host.Step(200f);
        // capacity 4 * 0.7 rounds to 3; the cycle that filled it is charged, the rest of the berries stay
        Assert.Equal(3, Zdo(station).GetInt("sapstation_stored"));
        Assert.Equal(45, Zdo(station).GetInt("sapstation_berries"));
        Assert.Equal(0f, Zdo(station).GetFloat("sapstation_frac"));
    }

    [Fact]
    public void CollectingDropsSapInStacksAndEmptiesTheStation()
    {
        SapStation station = Place(out Player player);
        // The fourth argument false is a plain E, which collects. With nothing stored it only sets
        // a message.
        station.Interact(player, false, false);
        Assert.Equal("The station has not produced anything yet", player.m_lastMessage);
        // Stored sap is set directly; 70 is paid out as a 50 stack and a 20 stack.
        Zdo(station).Set("sapstation_stored", 70);
        station.Interact(player, false, false);
        Assert.Equal("Collected sap: 70", player.m_lastMessage);
        Assert.Equal(new[] { 20, 50 }, ModHost.Dropped("Sap").Select(d => d.m_itemData.m_stack).OrderBy(n => n));
        // Drops land in front of the station, more than 0.5 along z from its origin.
        Assert.All(ModHost.Dropped("Sap"), d => Assert.True(d.transform.position.z > 0.5f));
        Assert.Equal(0, Zdo(station).GetInt("sapstation_stored"));
        // One collection spawns exactly one tap effect and one SapSplash particle system.
        Assert.Single(Object.FindObjectsByType<Transform>(FindObjectsSortMode.None), t => t.name == "vfx_fermenter_tap(Clone)");
        Assert.Single(Object.FindObjectsByType<ParticleSystem>(FindObjectsSortMode.None), t => t.name == "SapSplash");
    }

    [Fact]
    public void UpgradingTakesTheNextLevelsMaterialsOrSaysWhatIsMissing()
    {
        SapStation station = Place(out Player player);
        ModHost.Give(player, "Eitr", 25);
        ModHost.Give(player, "Carapace", 5);
        ModHost.Give(player, "Sap", 50);
        // Using eitr at level 1 tries the upgrade. Carapace is 5 short, so nothing is taken and
        // only the shortfall is named.
        Assert.True(station.UseItem(player, Stack(player, "Eitr")));
        Assert.Equal("Not enough materials: 5 Carapace", player.m_lastMessage);
        Assert.Equal(25, ModHost.Count(player, "Eitr"));
        ModHost.Give(player, "Wood", 1);
        // Wood is neither a berry nor a level 2 material here, so UseItem declines it.
        Assert.False(station.UseItem(player, Stack(player, "Wood")));

        ModHost.Give(player, "Carapace", 5);
        // Using any material tries the upgrade once all are held. 20 eitr, 10 carapace and 50 sap
        // are taken, leaving 5 eitr.
        station.UseItem(player, Stack(player, "Carapace"));
        Assert.Equal("Station upgraded to level 2", player.m_lastMessage);
        Assert.Equal(2, Zdo(station).GetInt("sapstation_level"));
        Assert.Equal(5, ModHost.Count(player, "Eitr"));
        Assert.Equal(0, ModHost.Count(player, "Sap"));
        // The level 2 sap capacity is 35.
        Assert.Contains("Sap: 0 / 35", station.GetHoverText());

        Zdo(station).Set("sapstation_level", 3);
        // At level 3 there is no next level, so no upgrade line is shown.
        Assert.DoesNotContain("Upgrade", station.GetHoverText());
    }

    [Fact]
    public void UpgradingAtTheTopLevelSaysItIsAtTheMaximum()
    {
        SapStation station = Place(out Player player);
        Zdo(station).Set("sapstation_level", 3);
        ModHost.Give(player, "Eitr", 60);
        // The item use is still accepted, but nothing is taken from the inventory.
        Assert.True(station.UseItem(player, Stack(player, "Eitr")));
        Assert.Equal("The station is at the maximum level", player.m_lastMessage);
        Assert.Equal(60, ModHost.Count(player, "Eitr"));
    }

    [Fact]
    public void TheLookFollowsTheStationsStateAndTheBubblesPlayWhileProducing()
    {
        SapStation station = Place(out Player player, Fast);
        Transform model = station.transform.Find("CustomModel");
        AudioSource bubbles = model.GetComponentInChildren<AudioSource>(true);
        Vector3 pressRest = model.Find("PressMover").localPosition;
        // At rest no fruit is shown, only the first level stud is lit and the bubbles are silent.
        Host.Step(2f);
        Assert.All(model.Cast<Transform>().Where(t => t.name == "Fruit"), t => Assert.False(t.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, false }, model.Cast<Transform>().Where(t => t.name == "LevelStud").Select(t => t.gameObject.activeSelf));
        Assert.False(bubbles.isPlaying);

        ModHost.Give(player, "Raspberry", 25);
        station.Interact(player, false, true);
        // The store and level are set directly. With 25 of 50 berries, 9 of 18 fruit show; with 13
        // of 35 sap at level 2, 2 of 4 sap layers show.
        Zdo(station).Set("sapstation_stored", 13);
        Zdo(station).Set("sapstation_level", 2);
        Host.Step(3.2f);
        Assert.Equal(9, model.Cast<Transform>().Count(t => t.name == "Fruit" && t.gameObject.activeSelf));
        Assert.Equal(2, model.Cast<Transform>().Count(t => t.name == "BarrelSap" && t.gameObject.activeSelf));
        Assert.True(model.Find("PressSap").gameObject.activeSelf);
        Assert.Equal(2, model.Cast<Transform>().Count(t => t.name == "LevelStud" && t.gameObject.activeSelf));
        // While producing, the press sits below its rest height.
        Assert.True(model.Find("PressMover").localPosition.y < pressRest.y);
        Assert.True(bubbles.isPlaying);

        // Moving the player 100 units away stops the bubbling within a second.
        player.transform.position = new Vector3(100f, 0f, 0f);
        Host.Step(1f);
        Assert.False(bubbles.isPlaying);
    }

    [Fact]
    public void WithSoundOffThereIsNoBubblingAndNoFermenterEffect()
    {
        // With audio off no AudioSource is added, and feeding spawns no add effect.
        SapStation station = Place(out Player player, "Audio/Enabled = false");
        Assert.Null(station.GetComponentInChildren<AudioSource>(true));
        ModHost.Give(player, "Raspberry", 5);
        station.Interact(player, false, true);
        Assert.DoesNotContain(Object.FindObjectsByType<Transform>(FindObjectsSortMode.None), t => t.name == "sfx_fermenter_add(Clone)");
    }
}

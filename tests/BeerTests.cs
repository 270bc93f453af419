/*
 * Checks the beer feature against a freshly started mod host. It covers the base recipes and their
 * station, the fermenter conversions, the yield and duration settings, the effect fields and
 * tooltips, the recipe parsing warnings and the Enabled switch. Each test calls ModHost.Start
 * first, sometimes passing "Section/Key = value" settings, and then reads prefabs, recipes and
 * effects back. The static helpers Drink, Active and Patched are public because DrunkTests reuses
 * them.
 */
using System.Linq;
using HarmonyLib;
using SapStationMod;
using UnityEngine;
using Xunit;

public class BeerTests
{
    /// <summary>
    /// Gives one of the item and consumes the last inventory stack whose drop prefab has that name.
    /// The ConsumeItem assertion fails the test if the item cannot be used. It returns the active
    /// effect named "SE_" plus the item name, or null when none is active.
    /// </summary>
    public static StatusEffect Drink(Player p, string item)
    {
        ModHost.Give(p, item, 1);
        var data = p.GetInventory().GetAllItems().Last(i => i.m_dropPrefab.name == item);
        Assert.True(p.ConsumeItem(p.GetInventory(), data));
        return Active(p, "SE_" + item);
    }

    /// <summary>
    /// FirstOrDefault gives null when no effect has this name, which is how tests check that an
    /// effect has ended.
    /// </summary>
    public static StatusEffect Active(Player p, string name)
    {
        return p.GetSEMan().GetStatusEffects().FirstOrDefault(e => e.name == name);
    }

    public static bool Patched(System.Type type, string method)
    {
        // GetPatchInfo gives null for a method nobody has patched, so the null check makes an
        // unpatched method read as false. Only patches owned by this plugin's GUID count.
        var info = Harmony.GetPatchInfo(AccessTools.Method(type, method));
        return info != null && info.Owners.Contains(Plugin.PluginGUID);
    }

    [Fact]
    public void BasesAreCraftedAtTheBaseStationAndFermentIntoBeers()
    {
        ModHost.Start();
        // Each entry is the kind, a colon, then the expected ingredient list. For "Pale:Hops:1,
        // Barley:10, SapStationWater:5" the kind is Pale, and Substring(5) leaves "Hops:1,
        // Barley:10, SapStationWater:5".
        var recipes = new[] { "Pale:Hops:1, Barley:10, SapStationWater:5", "Imperial:Hops:1, Barley:10, Eitr:5, SapStationWater:5",
            "Vintage:Hops:1, Barley:10, Sap:10, SapStationWater:5", "Stout:Hops:1, Barley:10, Coal:5, SapStationWater:5" };
        var conv = ZNetScene.instance.GetPrefab("fermenter").GetComponent<Fermenter>().m_conversion;
        // Conversions are matched by index below, so the fermenter must hold exactly these four,
        // in Pale, Imperial, Vintage, Stout order.
        Assert.Equal(4, conv.Count);
        for (int i = 0; i < 4; i++)
        {
            var kind = recipes[i].Split(':')[0];
            var r = ModHost.RecipeOf("SapStationBeerBase" + kind);
            Assert.Equal("piece_MeadCauldron", r.m_craftingStation.name);
            Assert.Equal(1, r.m_minStationLevel);
            Assert.Equal(recipes[i].Substring(kind.Length + 1), ModHost.Needs(r));
            Assert.NotNull(ObjectDB.instance.GetItemPrefab("SapStationBeer" + kind));
            Assert.Equal("SapStationBeerBase" + kind, conv[i].m_from.name);
            Assert.Equal("SapStationBeer" + kind, conv[i].m_to.name);
            // Six beers per base is expected when BeersPerBase is not set.
            Assert.Equal(6, conv[i].m_producedItems);
        }
    }

    [Theory]
    [InlineData("3", 3)]
    [InlineData("0", 1)]
    public void FermenterGivenABaseYieldsBeersPerBase(string setting, int beers)
    {
        var p = ModHost.Start("Beer/BeersPerBase = " + setting);
        var f = Host.Place("fermenter", Vector3.zero).GetComponent<Fermenter>();
        ModHost.Give(p, "SapStationBeerBaseStout", 1);
        Assert.True(f.UseItem(p, p.GetInventory().GetAllItems().Last()));
        // Steps one second past the fermentation duration so the Interact call below collects
        // finished beer.
        Host.Step(f.m_fermentationDuration + 1f);
        Assert.True(f.Interact(p, false, false));
        // Stack sizes are summed because the output may drop as more than one stack.
        Assert.Equal(beers, ModHost.Dropped("SapStationBeerStout").Sum(d => d.m_itemData.m_stack));
    }

    [Fact]
    public void DrinkingABeerStartsItsEffectForDurationWithItsBonusesInTheTooltip()
    {
        var p = ModHost.Start("Beer/Duration = 300");
        var se = Assert.IsType<SE_BeerStats>(Drink(p, "SapStationBeerPale"));
        Assert.Equal(300f, se.m_ttl);
        var tip = Localization.instance.Localize(se.GetTooltipString());
        Assert.Contains("Odin", Localization.instance.Localize(se.m_name));
        // Pale shows +10% speed and +25% stamina regen. These match its speed 0.1 and stamina
        // multiplier 1.25 in the field test below.
        Assert.Contains("$se_speed: <color=orange>+10%", tip);
        Assert.Contains("$se_staminaregen: <color=orange>+25%", tip);
        Host.Step(301f);
        Assert.Null(Active(p, "SE_SapStationBeerPale"));
    }

    [Fact]
    public void StoutAddsTenArmorWhileActiveAndShowsItInTheTooltip()
    {
        var p = ModHost.Start("Beer/Duration = 5");
        Assert.Equal(0f, p.GetBodyArmor());
        var se = Drink(p, "SapStationBeerStout");
        // With Duration set to 5, the Stout effect is still expected to last 10 seconds.
        Assert.Equal(10f, se.m_ttl);
        Assert.Equal(10f, p.GetBodyArmor());
        Assert.Contains("Armor: <color=orange>+10</color>", Localization.instance.Localize(se.GetTooltipString()));
        // Drinking Pale while Stout is active leaves armor at 10, so the bonus neither stacks nor
        // is dropped by the other beer.
        Drink(p, "SapStationBeerPale");
        Assert.Equal(10f, p.GetBodyArmor());
        Host.Step(11f);
        Assert.Equal(0f, p.GetBodyArmor());
    }

    [Theory]
    [InlineData("Pale", 0.1f, 1.25f, 1f, 0f, 1f, 0f, 0f)]
    [InlineData("Imperial", 0f, 1.15f, 1.5f, 0f, 1f, 0f, 0f)]
    [InlineData("Vintage", 0f, 1f, 1f, -0.2f, 1.2f, 0f, 0f)]
    [InlineData("Stout", 0f, 1f, 1f, 0f, 1f, 100f, 10f)]
    public void EachBeerHasItsEffectFields(string kind, float speed, float stamina, float eitr, float attack, float health, float carry, float armor)
    {
        ModHost.Start();
        var se = (SE_BeerStats)ObjectDB.instance.GetItemPrefab("SapStationBeer" + kind).GetComponent<ItemDrop>().m_itemData.m_shared.m_consumeStatusEffect;
        // Both arrays use the same order: speed, stamina regen, eitr regen, attack stamina use,
        // health regen, carry weight, armor. Multipliers are neutral at 1 and additive values at
        // 0.
        Assert.Equal(new[] { speed, stamina, eitr, attack, health, carry, armor }, new[] { se.m_speedModifier,
            se.m_staminaRegenMultiplier, se.m_eitrRegenMultiplier, se.m_attackStaminaUseModifier, se.m_healthRegenMultiplier,
            se.m_addMaxCarryWeight, se.m_armorBonus });
    }

    [Fact]
    public void AMissingBaseStationFallsBackToTheCauldronWithAWarning()
    {
        ModHost.Start("Beer/BaseStation = piece_nowhere");
        // The warning is matched as Ukrainian text that includes the missing station name.
        Assert.True(ModHost.Logged("станцію 'piece_nowhere' не знайдено"));
        Assert.Equal("piece_cauldron", ModHost.RecipeOf("SapStationBeerBaseVintage").m_craftingStation.name);
    }

    [Fact]
    public void BadRecipeEntriesAreSkippedWithAWarning()
    {
        // Barley has no amount, Coal:0 has a zero amount, Stone:x is not a number, and Sap:2:3 has
        // three parts. All four are dropped, which leaves Hops:1 and Stone:2 in their original
        // order.
        ModHost.Start("Beer/PaleRecipe = Hops:1, Barley, Coal:0, Stone:x, Sap:2:3, Stone:2");
        Assert.Equal("Hops:1, Stone:2", ModHost.Needs(ModHost.RecipeOf("SapStationBeerBasePale")));
        // The logged entry keeps its leading space, so entries are split on commas and logged
        // untrimmed.
        Assert.True(ModHost.Logged("невірний запис рецепта ' Barley'"));
        Assert.True(ModHost.Logged("невірний запис рецепта ' Sap:2:3'"));
    }

    [Fact]
    public void DisabledBeerRegistersNothingAndPatchesNoArmor()
    {
        ModHost.Start("Beer/Enabled = false");
        Assert.Null(ObjectDB.instance.GetItemPrefab("SapStationBeerPale"));
        Assert.Null(ObjectDB.instance.GetItemPrefab("SapStationBeerBasePale"));
        Assert.Null(ModHost.RecipeOf("SapStationBeerBasePale"));
        // With beer off, the fermenter gets no conversions and GetBodyArmor stays unpatched.
        Assert.Empty(ZNetScene.instance.GetPrefab("fermenter").GetComponent<Fermenter>().m_conversion);
        Assert.False(Patched(typeof(Player), "GetBodyArmor"));
    }
}

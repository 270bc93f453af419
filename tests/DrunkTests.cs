/*
 * Checks the drunk, hangover and company effects that drinking beer sets off. Damage changes are
 * read as the health a fixed 100-damage hit removes. Time is advanced with Host.Step, and
 * BeerTests.Drink and Active are reused to start and find effects.
 */
using SapStationMod;
using UnityEngine;
using Xunit;

public class DrunkTests
{
    static HitData Hit(Character attacker = null)
    {
        // Every hit carries 100 damage, so the health lost reads directly as a percentage. A null
        // attacker leaves the hit without a source.
        var hit = new HitData { m_damage = new HitData.DamageTypes { m_damage = 100 } };
        hit.SetAttacker(attacker);
        return hit;
    }

    static float Taken(Character target, HitData hit)
    {
        // The difference between health before and after the hit shows resistances and bonuses as
        // the amount actually removed.
        float before = target.m_health;
        target.Damage(hit);
        return before - target.m_health;
    }

    [Fact]
    public void ABeerMakesDrunkWithLessDamageAndABlurThatFadesThenAHangover()
    {
        var p = ModHost.Start("Beer/Duration = 100", "Drunk/HangoverDuration = 50");
        BeerTests.Drink(p, "SapStationBeerPale");
        Host.Step(1f);
        Assert.NotNull(BeerTests.Active(p, "SE_SapStationDrunk"));
        // 75 of the 100 damage is taken, which is a 25% reduction while drunk, compared to three
        // decimal places.
        Assert.Equal(75f, Taken(p, Hit()), 3);
        Assert.NotNull(Camera.main.GetComponent<DrunkBlur>());
        float early = DrunkBlur.Strength;
        Host.Step(50f);
        // Halfway through the 100 seconds, the blur must be at least 0.4 below its first value but
        // still above 0.01, so it fades gradually rather than all at once.
        Assert.InRange(DrunkBlur.Strength, 0.01f, early - 0.4f);
        Host.Step(50f);
        Assert.Null(BeerTests.Active(p, "SE_SapStationDrunk"));
        Assert.Equal(0f, DrunkBlur.Strength);
        // At 100 seconds drunk ends, the blur is 0 and the hangover starts. The hangover has a
        // 0.75 stamina regen multiplier and no resistance, so the full 100 is taken.
        var hangover = (SE_Stats)BeerTests.Active(p, "SE_SapStationHangover");
        Assert.Equal(0.75f, hangover.m_staminaRegenMultiplier);
        Assert.Equal(100f, Taken(p, Hit()), 3);
        Host.Step(51f);
        Assert.Null(BeerTests.Active(p, "SE_SapStationHangover"));
        // After the whole cycle the camera holds exactly one DrunkBlur.
        Assert.Single(Camera.main.GetComponents<DrunkBlur>());
    }

    [Fact]
    public void DrinkingAgainWhileDrunkStartsTheTimeAgain()
    {
        var p = ModHost.Start("Beer/Duration = 100");
        BeerTests.Drink(p, "SapStationBeerPale");
        Host.Step(60f);
        BeerTests.Drink(p, "SapStationBeerStout");
        // A second beer at 60 seconds resets the remaining time to the full 100. At 120 seconds
        // the effect is still active, after the first one would have ended.
        Assert.Equal(100f, BeerTests.Active(p, "SE_SapStationDrunk").GetRemaningTime());
        Host.Step(60f);
        Assert.NotNull(BeerTests.Active(p, "SE_SapStationDrunk"));
    }

    [Theory]
    [InlineData(5f, 115f)]
    [InlineData(20f, 100f)]
    public void CompanyWithinRangeMakesTheDrinkersHitsStronger(float distance, float damage)
    {
        var p = ModHost.Start();
        // A second player stands at the given distance along x. Five units counts as company and
        // twenty does not, so the range lies between them.
        new GameObject("Other").AddComponent<Player>().transform.position = new Vector3(distance, 0f, 0f);
        var troll = new GameObject("Troll").AddComponent<Character>();
        BeerTests.Drink(p, "SapStationBeerPale");
        // The company effect is present exactly when damage exceeds 100, and 115 is the +15%
        // bonus.
        Assert.Equal(damage > 100f, BeerTests.Active(p, "SE_SapStationCompany") != null);
        Assert.Equal(damage, Taken(troll, Hit(p)), 3);
    }

    [Fact]
    public void TooltipsShowDamageTakenAndDealtInBothLanguages()
    {
        ModHost.Start();
        var drunk = ObjectDB.instance.m_StatusEffects.Find(e => e.name == "SE_SapStationDrunk");
        var company = ObjectDB.instance.m_StatusEffects.Find(e => e.name == "SE_SapStationCompany");
        Assert.Contains("Damage taken: <color=orange>-25%", Localization.instance.Localize(drunk.GetTooltipString()));
        Assert.Contains("Damage dealt: <color=orange>+15%", Localization.instance.Localize(company.GetTooltipString()));
        // After switching language, the same tooltip and name are checked in Ukrainian.
        Localization.instance.SetLanguage("Ukrainian");
        Assert.Contains("Отримана шкода: <color=orange>-25%", Localization.instance.Localize(drunk.GetTooltipString()));
        Assert.Equal("Сп'яніння", Localization.instance.Localize(drunk.m_name));
    }

    [Fact]
    public void DisabledDrunkPatchesNothingAndDrinkingMakesNobodyDrunk()
    {
        var p = ModHost.Start("Drunk/Enabled = false");
        Assert.False(BeerTests.Patched(typeof(Character), "Damage") || BeerTests.Patched(typeof(Player), "ConsumeItem")
            || BeerTests.Patched(typeof(Player), "Update"));
        Assert.NotNull(BeerTests.Drink(p, "SapStationBeerPale"));
        Assert.Null(BeerTests.Active(p, "SE_SapStationDrunk"));
    }

    [Fact]
    public void OnlyBeerMakesDrunkAndDamageResistIsClamped()
    {
        var p = ModHost.Start("Drunk/DamageResist = 2");
        // Mead is not beer and causes no drunk effect. A DamageResist of 2 is clamped to full
        // resistance, so the 100-damage hit removes nothing.
        BeerTests.Drink(p, "MeadStaminaMinor");
        Assert.Null(BeerTests.Active(p, "SE_SapStationDrunk"));
        BeerTests.Drink(p, "SapStationBeerVintage");
        Assert.Equal(0f, Taken(p, Hit()), 3);
    }
}

/*
 * Checks the two cauldron dishes: their recipes, food stats, icon, and names in English and
 * Ukrainian. It also covers parsing of a config recipe, the Food switch, and that a dish which
 * fails to build leaves the others registered.
 */
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using SapStationMod;
using Xunit;

public class FoodTests
{
    [Theory]
    [InlineData("SapStationStew", 5, "Sap:4, Vineberry:3, Fiddleheadfern:2", 70f, 25f, 45f, 5f, 1800f, "Vineberry Sap Stew", "Рагу з лозових ягід у соку")]
    [InlineData("SapStationPorridge", 6, "Sap:4, Lingonberry:3, Poteitr:2", 85f, 30f, 55f, 6f, 2100f, "Lingonberry Sap Porridge", "Каша з брусниці та соку")]
    public void DishIsCookedAtTheCauldron(string item, int level, string recipe, float health, float stamina,
        float eitr, float regen, float seconds, string english, string ukrainian)
    {
        ModHost.Start();
        Recipe r = ModHost.RecipeOf(item);
        Assert.Equal("piece_cauldron", r.m_craftingStation.name);
        Assert.Equal(level, r.m_minStationLevel);
        Assert.Equal(recipe, ModHost.Needs(r));
        var s = r.m_item.m_itemData.m_shared;
        // Both arrays use the order health, stamina, eitr, regen, then burn time in seconds.
        Assert.Equal(new[] { health, stamina, eitr, regen, seconds },
            new[] { s.m_food, s.m_foodStamina, s.m_foodEitr, s.m_foodRegen, s.m_foodBurnTime });
        // Exactly one icon is expected, and its texture is 128 pixels wide.
        Assert.Equal(128, s.m_icons.Single().texture.width);
        Assert.Equal(english, Localization.instance.Localize(s.m_name));
        Localization.instance.SetLanguage("Ukrainian");
        Assert.Equal(ukrainian, Localization.instance.Localize(s.m_name));
    }

    [Fact]
    public void RecipeFromConfigSkipsMalformedEntry()
    {
        // The AshlandsStewRecipe key drives SapStationStew. Vineberry lacks an amount and is
        // skipped, while the other entries keep their order.
        ModHost.Start("Food/AshlandsStewRecipe = Sap:2, Vineberry, Coal:1");
        Assert.Equal("Sap:2, Coal:1", ModHost.Needs(ModHost.RecipeOf("SapStationStew")));
        Assert.True(ModHost.Logged("Невірний запис рецепта: ' Vineberry'"));
    }

    [Fact]
    public void FoodOffMeansNoDish()
    {
        ModHost.Start("Food/Enabled = false");
        Assert.Null(ObjectDB.instance.GetItemPrefab("SapStationStew"));
        Assert.Null(ObjectDB.instance.GetItemPrefab("SapStationPorridge"));
    }

    [Fact]
    public void MissingBasePrefabSkipsOnlyThatDish()
    {
        ModHost.Start();
        object plugin = Chainloader.PluginInfos[Plugin.PluginGUID].Instance;
        // Calls the private AddFood by reflection with a base prefab that does not exist. The
        // argument array must match the method's parameter order.
        typeof(Plugin).GetMethod("AddFood", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin,
            new object[] { "NoDish", "NoSuchPrefab", "$x", "$x_desc", "Sap:1", 5, 1f, 1f, 1f, 1f, 1f, StationIcons.Blank });
        Assert.True(ModHost.Logged("Не вдалося створити страву 'NoDish'"));
        Assert.Null(ObjectDB.instance.GetItemPrefab("NoDish"));
        // The failure is logged and the dish is not registered, but the stew built before it is
        // still present.
        Assert.NotNull(ObjectDB.instance.GetItemPrefab("SapStationStew"));
    }
}

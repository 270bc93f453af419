// Stand-in for the game's own content that the mod names: its templates, the items of its default
// recipes, the stations, the fermenter, the sap collector, the berries, two traders and the Hammer and
// Cultivator piece tables, each with the components and materials the mod reads. The prefabs live under
// an inactive container, as the game keeps them out of the world.
using System.Collections.Generic;
using UnityEngine;

public static class Vanilla
{
    private static GameObject container;

    private static readonly string[][] Items =
    {
        // prefab, English name, stack size
        new[] { "Sap", "Sap", "50" }, new[] { "Raspberry", "Raspberries", "50" },
        new[] { "Blueberries", "Blueberries", "50" }, new[] { "Cloudberry", "Cloudberries", "50" },
        new[] { "YggdrasilWood", "Yggdrasil wood", "50" }, new[] { "Iron", "Iron", "30" },
        new[] { "Eitr", "Refined eitr", "30" }, new[] { "Carapace", "Carapace", "50" },
        new[] { "HelmetRootCrown", "Root crown", "1" }, new[] { "Wood", "Wood", "50" },
        new[] { "Stone", "Stone", "50" }, new[] { "Barley", "Barley", "50" }, new[] { "Coal", "Coal", "50" },
        new[] { "Vineberry", "Vineberry cluster", "50" }, new[] { "Fiddleheadfern", "Fiddlehead", "50" },
        new[] { "Lingonberry", "Lingonberries", "50" }, new[] { "Poteitr", "Eitr potion", "50" },
        new[] { "Carrot", "Carrot", "50" }, new[] { "CarrotSeeds", "Carrot seeds", "100" },
        new[] { "Coins", "Coins", "999" }
    };

    /// <summary>Creates the content and registers it in ZNetScene and ObjectDB.</summary>
    public static void Create()
    {
        container = new GameObject("_VanillaPrefabs");
        container.SetActive(false);
        Material wood = Mat("woodwall"), iron = Mat("iron_band"), sap = Mat("sapcollector_sap");

        // Every item here gets a blank 1x1 icon, an empty mesh and the wood material, whatever the
        // game's own item looks like.
        foreach (string[] i in Items)
        {
            Item(i[0], "$item_" + i[0].ToLowerInvariant(), int.Parse(i[2]), wood);
            Localization.instance.AddWord("English", "item_" + i[0].ToLowerInvariant(), i[1]);
        }
        Food(Item("YggdrasilPorridge", "$item_yggdrasilporridge", 10, wood), 27f, 13f, 80f);
        Item("MeadBaseStaminaMinor", "$item_meadbasestaminaminor", 10, wood);
        GameObject mead = Item("MeadStaminaMinor", "$item_mead_stamina_minor", 10, wood);
        mead.GetComponent<ItemDrop>().m_itemData.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
        SE_Stats stamina = ScriptableObject.CreateInstance<SE_Stats>();
        stamina.name = "Potion_stamina_minor";
        stamina.m_ttl = 120f;
        mead.GetComponent<ItemDrop>().m_itemData.m_shared.m_consumeStatusEffect = stamina;

        // The piece tables start empty here, while the game's tables list all of its buildable
        // pieces.
        foreach (string table in new[] { "_HammerPieceTable", "_CultivatorPieceTable" })
            Prefab(table).AddComponent<PieceTable>();
        foreach (string station in new[] { "piece_workbench", "piece_artisanstation", "piece_cauldron", "piece_MeadCauldron" })
            Piece(station, wood).AddComponent<CraftingStation>().m_name = "$" + station;

        GameObject chest = Piece("piece_chest_wood", wood, iron);
        chest.AddComponent<Container>().m_name = "$piece_chest_wood";
        chest.AddComponent<BoxCollider>();

        GameObject collector = Piece("piece_sapcollector", wood, sap);
        collector.AddComponent<BoxCollider>();

        // This fermenter gets no conversions, so nothing can be put in it. The game's fermenter
        // turns each mead base into its mead.
        GameObject fermenter = Piece("fermenter", wood, iron);
        Fermenter f = fermenter.AddComponent<Fermenter>();
        f.m_addedEffects.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = Prefab("sfx_fermenter_add") } };
        f.m_tapEffects.m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = Prefab("vfx_fermenter_tap") } };

        GameObject pickable = Prefab("Pickable_Carrot");
        pickable.AddComponent<ZNetView>();
        Pickable p = pickable.AddComponent<Pickable>();
        p.m_itemPrefab = ObjectDB.instance.GetItemPrefab("Carrot");
        Model(pickable, wood);

        GameObject sapling = Piece("sapling_carrot", wood);
        Plant plant = sapling.AddComponent<Plant>();
        plant.m_name = "$item_carrot";
        plant.m_growTime = 4000f;
        plant.m_growTimeMax = 5000f;
        plant.m_grownPrefabs = new[] { pickable };

        // Each trader here sells a single item, a stack of one for 20 coins with no global key.
        // The game's traders carry full stock lists.
        Trader("BogWitch", "$npc_bogwitch", "Coal");
        Trader("Haldor", "$npc_haldor", "Barley");
    }

    private static Material Mat(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name };
    }

    private static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(container.transform, false);
        ZNetScene.instance.m_prefabs.Add(go);
        return go;
    }

    private static void Model(GameObject go, params Material[] materials)
    {
        GameObject model = new GameObject("model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = go.name };
        model.AddComponent<MeshRenderer>().sharedMaterials = materials;
        go.AddComponent<LODGroup>();
    }

    private static GameObject Item(string name, string token, int stack, Material material)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ZNetView>();
        ItemDrop drop = go.AddComponent<ItemDrop>();
        drop.m_itemData.m_shared.m_name = token;
        drop.m_itemData.m_shared.m_maxStackSize = stack;
        drop.m_itemData.m_shared.m_icons = new[] { Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero, 100f) };
        drop.m_itemData.m_dropPrefab = go;
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>();
        Model(go, material);
        ObjectDB.instance.m_items.Add(go);
        return go;
    }

    private static void Food(GameObject item, float health, float stamina, float eitr)
    {
        ItemDrop.ItemData.SharedData shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_itemType = ItemDrop.ItemData.ItemType.Consumable;
        shared.m_food = health;
        shared.m_foodStamina = stamina;
        shared.m_foodEitr = eitr;
        shared.m_foodBurnTime = 1200f;
        shared.m_foodRegen = 2f;
    }

    private static GameObject Piece(string name, params Material[] materials)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ZNetView>();
        Piece piece = go.AddComponent<Piece>();
        piece.m_name = "$" + name;
        piece.m_icon = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero, 100f);
        piece.m_icon.name = name + "_icon";
        Model(go, materials);
        return go;
    }

    private static void Trader(string name, string token, string ware)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ZNetView>();
        Trader trader = go.AddComponent<Trader>();
        trader.m_name = token;
        trader.m_items = new List<Trader.TradeItem> { new Trader.TradeItem { m_prefab = ObjectDB.instance.GetItemPrefab(ware).GetComponent<ItemDrop>(), m_stack = 1, m_price = 20 } };
        Model(go, Mat("trader"));
    }
}

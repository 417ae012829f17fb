/*
 * Creates every asset the scenes use, once and in code: voxel definitions, the items that carry
 * them, tools, fuel and food, the crafting and smelting pages, the world definition and a world
 * setup. Voxel and Item also register what they make in the voxels and items dictionaries by id.
 * Later steps read these back by id, such as items["log"] and the mob loot in BuildMobs, so each
 * lookup works only after the matching factory call. BuildContent returns at once while world
 * exists. Start clears world and both dictionaries, so the next scene rebuilds everything.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;
using Object = UnityEngine.Object;

/// <summary>
/// What the scenes hold as assets: voxels with their items, tools, fuel and food, the recipe
/// book, the world definition and its mob base. Built once; placeholder art throughout.
/// </summary>
public static partial class Host
{
    /// <summary>
    /// Assigned partway through BuildContent; it also serves as the built-once flag tested at its
    /// top.
    /// </summary>
    public static WorldDefinition world;
    public static CraftingRecipeBook book;
    /// <summary>
    /// Maps every WorldType to one shared WorldConfiguration, so any chosen world type gets the
    /// same book and world.
    /// </summary>
    public static WorldSetup worlds;
    /// <summary>Prefabs live under an inactive root kept across scenes, so they never run.</summary>
    public static Transform prefabs;
    static GameObject particlePrefab;
    /// <summary>
    /// Keyed by id: a second definition with the same id replaces the first. Start clears both
    /// dictionaries.
    /// </summary>
    public static readonly Dictionary<string, ItemDefinition> items = new Dictionary<string, ItemDefinition>();
    public static readonly Dictionary<string, VoxelDefinition> voxels = new Dictionary<string, VoxelDefinition>();

    /// <summary>
    /// Placeholder clip with no data written: 4410 samples on one channel at 44100 Hz, so each clip
    /// lasts 0.1 s.
    /// </summary>
    static AudioClip Sound(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    /// <summary>
    /// Gives all three faces the blank texture and one named clip per sound, e.g. id "dirt" gives
    /// "dirt step 1" and "dirt build". The defaults make an opaque, hand-breakable block with 3
    /// resistance points. The definition is stored under id before it is returned, so later tweaks
    /// by the caller change the registered object too.
    /// </summary>
    static VoxelDefinition Voxel(string id, RenderType render = RenderType.Opaque, int resistance = 3,
        BlockMaterial material = BlockMaterial.None, ToolType tool = ToolType.Hand, VoxelType type = VoxelType.Voxel)
    {
        var v = ScriptableObject.CreateInstance<VoxelDefinition>();
        v.name = v.id = id;
        v.renderType = render;
        v.resistancePoints = resistance;
        v.requiredMaterial = material;
        v.requiredTool = tool;
        v.type = type;
        v.textureTop = v.textureSide = v.textureBottom = Blank;
        v.footfalls = new[] { Sound(id + " step 1"), Sound(id + " step 2") };
        v.landingSound = Sound(id + " landing");
        v.buildSound = Sound(id + " build");
        v.impactSound = Sound(id + " impact");
        v.destructionSound = Sound(id + " break");
        v.openSound = Sound(id + " open");
        v.closeSound = Sound(id + " close");
        voxels[id] = v;
        return v;
    }

    /// <summary>
    /// The title capitalises only the first letter, e.g. "cooked meat" becomes "Cooked meat". id
    /// must not be empty, since id[0] is read. durability defaults to -1 and maxQuantity to 64. A
    /// non-null voxel links a placeable item to its block.
    /// </summary>
    static ItemDefinition Item(string id, ITEM_CATEGORY category, VoxelDefinition voxel = null, int maxQuantity = 64, int durability = -1)
    {
        var item = ScriptableObject.CreateInstance<ItemDefinition>();
        item.name = item.id = id;
        item.title = char.ToUpper(id[0]) + id.Substring(1);
        item.category = category;
        item.voxelType = voxel;
        item.icon = Art(id);
        item.maxQuantity = maxQuantity;
        item.durability = durability;
        items[id] = item;
        return item;
    }

    /// <summary>
    /// Each entry of cells is an index into ingredients, with -1 for an empty cell; every page here
    /// passes size*size cells. quantityIngridients asks one unit per filled cell, so {0,-1,-1,-1}
    /// becomes {1,0,0,0}.
    /// </summary>
    static CraftingRecipe Recipe(string id, Category category, int size, string result, int quantity, string[] ingredients, int[] cells, int level = 0, int cost = 0)
    {
        var r = ScriptableObject.CreateInstance<CraftingRecipe>();
        r.name = r.id = id;
        r.category = category;
        r.size = size;
        r.resultID = result;
        r.quantity = quantity;
        r.ingredientsID = ingredients;
        r.recipe = cells;
        r.quantityIngridients = System.Array.ConvertAll(cells, c => c < 0 ? 0 : 1);
        r.level = level;
        r.cost = cost;
        return r;
    }

    /// <summary>
    /// The book holds pages rather than recipes; each page groups recipes of one category and grid
    /// size.
    /// </summary>
    static CraftingRecipeBookPage Page(Category category, int size, params CraftingRecipe[] recipes)
    {
        var page = ScriptableObject.CreateInstance<CraftingRecipeBookPage>();
        page.category = category;
        page.size = size;
        page.recipePage = recipes;
        return page;
    }

    /// <summary>Builds the assets the first time a scene needs them.</summary>
    static void BuildContent()
    {
        // Relies on Unity's object truth test, so a destroyed world also counts as missing and
        // triggers a rebuild.
        if (world) return;
        prefabs = Root("Prefabs").transform;
        // Keeps the prefab root across scene changes, so mob and particle prefabs survive the
        // switch from Menu to World.
        Object.DontDestroyOnLoad(prefabs);
        particlePrefab = Child("Death Particles", prefabs);
        // The Particle component is pointed at the ParticleSystem on the same object.
        particlePrefab.AddComponent<Particle>().particle = particlePrefab.AddComponent<ParticleSystem>();

        var grass = Voxel("grass", resistance: 2);
        var dirt = Voxel("dirt", resistance: 2);
        dirt.promotesTo = grass;
        var stone = Voxel("stone", resistance: 6, material: BlockMaterial.Wood, tool: ToolType.Pickaxe);
        var ore = Voxel("ore", resistance: 8, material: BlockMaterial.Stone, tool: ToolType.Pickaxe);
        var log = Voxel("log", resistance: 4, tool: ToolType.Axe);
        var planks = Voxel("planks", resistance: 3, tool: ToolType.Axe);
        planks.placeFacingPlayer = true;
        var water = Voxel("water", RenderType.Water, 0);
        water.diveColor = new Color(0.2f, 0.4f, 0.8f);
        water.canBeCollected = false;
        var flower = Voxel("flower", RenderType.CutoutCross, 1);
        var table = Voxel("table", RenderType.Custom, 4, type: VoxelType.CraftingTable);
        table.typeVariable = 3;
        var furnace = Voxel("furnace", RenderType.Custom, 6, BlockMaterial.Wood, ToolType.Pickaxe, VoxelType.Furnace);
        var chest = Voxel("chest", RenderType.Custom, 4, type: VoxelType.Chest);
        chest.typeVariable = 9;
        var doorTop = Voxel("door top", RenderType.CustomRotate, 3, type: VoxelType.Door);
        var door = Voxel("door", RenderType.CustomRotate, 3, type: VoxelType.Door);
        // The door's upper half is a separate voxel listed as a model piece and placed upward.
        // Both halves share the 90-degree open rotation about y. Only the lower half becomes an
        // item, because the loop below leaves the top out.
        door.modelPieces = new[] { doorTop };
        door.modelDirection = Vector3.up;
        door.interactableOpenRotation = doorTop.interactableOpenRotation = new Vector3(0, 90, 0);
        doorTop.canBeCollected = false;
        var bedHead = Voxel("bed head", RenderType.Custom, 2, type: VoxelType.Bed);
        var bed = Voxel("bed", RenderType.Custom, 2, type: VoxelType.Bed);
        // Same pattern as the door, but the head is placed forward and the bed faces the player
        // when placed.
        bed.modelPieces = new[] { bedHead };
        bed.modelDirection = Vector3.forward;
        bed.placeFacingPlayer = true;
        bedHead.canBeCollected = false;
        var torch = Voxel("torch", RenderType.CutoutCross, 1);

        // Every collectible block gets a voxel item with the same id. Water, flower and the two
        // model pieces are left out, and torch is made below with the Torch category.
        foreach (var v in new[] { grass, dirt, stone, ore, log, planks, flower, table, furnace, chest, door, bed })
            Item(v.id, ITEM_CATEGORY.Voxel, v);
        // Log and planks are Wood fuel: a log gives 10 fireDurability, planks 4, and coal below 8.
        items["log"].material = items["planks"].material = BlockMaterial.Wood;
        items["log"].fireDurability = 10;
        items["planks"].fireDurability = 4;
        Item("torch", ITEM_CATEGORY.Torch, torch);
        // Single-stack tool with 20 durability, typed Pickaxe with Stone as its tool material.
        // Pickaxe is the tool that stone, ore and furnace require.
        var pickaxe = Item("pickaxe", ITEM_CATEGORY.Tool, maxQuantity: 1, durability: 20);
        pickaxe.tool = ToolType.Pickaxe;
        pickaxe.toolMaterial = BlockMaterial.Stone;
        pickaxe.damage = 3;
        pickaxe.speed = 2;
        var coal = Item("coal", ITEM_CATEGORY.NonPlaceableItem);
        coal.material = BlockMaterial.Wood;
        coal.fireDurability = 8;
        var meat = Item("meat", ITEM_CATEGORY.NonPlaceableItem);
        meat.material = BlockMaterial.Meat;
        meat.tool = ToolType.Food;
        meat.fireDurability = 2;
        Item("iron", ITEM_CATEGORY.NonPlaceableItem);
        Item("cooked meat", ITEM_CATEGORY.FoodMade);

        // Recipes refer to ingredients and results by the ids made above. Example: the pickaxe
        // cells {0,0,0,-1,1,-1,-1,1,-1} put planks (index 0) in the first three cells and log
        // (index 1) at positions 4 and 7.
        book = ScriptableObject.CreateInstance<CraftingRecipeBook>();
        book.allRecipes = new List<CraftingRecipeBookPage>
        {
            Page(Category.Materials, 2,
                Recipe("planks", Category.Materials, 2, "planks", 4, new[] { "log" }, new[] { 0, -1, -1, -1 })),
            Page(Category.Building, 2,
                Recipe("table", Category.Building, 2, "table", 1, new[] { "planks" }, new[] { 0, 0, 0, 0 })),
            Page(Category.Tools, 3,
                Recipe("pickaxe", Category.Tools, 3, "pickaxe", 1, new[] { "planks", "log" }, new[] { 0, 0, 0, -1, 1, -1, -1, 1, -1 }),
                Recipe("torch", Category.Tools, 3, "torch", 4, new[] { "log" }, new[] { -1, -1, -1, -1, 0, -1, -1, -1, -1 })),
            Page(Category.Building, 3,
                Recipe("chest", Category.Building, 3, "chest", 1, new[] { "planks" }, new[] { 0, 0, 0, 0, -1, 0, 0, 0, 0 }, level: 2, cost: 2),
                Recipe("furnace", Category.Building, 3, "furnace", 1, new[] { "stone" }, new[] { 0, 0, 0, 0, -1, 0, 0, 0, 0 }),
                Recipe("door", Category.Building, 3, "door", 1, new[] { "planks" }, new[] { 0, 0, -1, 0, 0, -1, 0, 0, -1 }),
                Recipe("bed", Category.Building, 3, "bed", 1, new[] { "planks", "log" }, new[] { -1, -1, -1, 0, 0, 0, 1, -1, 1 }))
        };
        // Smelting uses a one-cell grid: one ore gives one iron, and one meat gives one cooked
        // meat.
        book.smeltingRecipes = new List<CraftingRecipeBookPage>
        {
            Page(Category.Smelting, 1,
                Recipe("iron", Category.Smelting, 1, "iron", 1, new[] { "ore" }, new[] { 0 }),
                Recipe("cooked meat", Category.Smelting, 1, "cooked meat", 1, new[] { "meat" }, new[] { 0 }, level: 2, cost: 1))
        };

        world = ScriptableObject.CreateInstance<WorldDefinition>();
        world.name = "World";
        world.groundLevel = 10;
        world.surfaceVoxel = grass;
        world.groundVoxel = dirt;
        world.dayCycleSpeed = 0.05f;
        // Every registered voxel and item goes to the world, including non-collectible ones such
        // as water and the door top.
        world.voxelDefinitions = new List<VoxelDefinition>(voxels.Values).ToArray();
        world.items = new List<ItemDefinition>(items.Values).ToArray();
        world.mobBase = ScriptableObject.CreateInstance<MobBase>();
        world.mobBase.peacefulMobs = new List<MobSpawnRates>();
        world.mobBase.monsterMobs = new List<MobSpawnRates>();
        // Must come after all Item and Voxel calls, because the mob loot reads items and voxels by
        // id.
        BuildMobs(world.mobBase);

        var config = ScriptableObject.CreateInstance<WorldConfiguration>();
        config.book = book;
        config.world = world;
        worlds = ScriptableObject.CreateInstance<WorldSetup>();
        worlds.dictionary = new WorldTypeDictionary();
        // Every WorldType value is given the same config object.
        foreach (WorldType type in System.Enum.GetValues(typeof(WorldType)))
            worlds.dictionary[type] = config;
    }

    /// <summary>The mob prefabs, their AI states and loot (Mobs.cs).</summary>
    static partial void BuildMobs(MobBase mobBase);
}

/*
 * Each test calls Play.World, drives the player with scripted input strings through Play.Run (drag
 * the touch pad to aim, hold or tap the action button, wait), and reads the voxel grid back
 * through At and RotationAt. Give loads items into the inventory and taps the slot they landed in,
 * so later action taps use that item. Breaking, placing, doors and beds are then judged by the
 * voxels left in the cells, by experience, by inventory counts and by Pickups, the dropped items
 * still lying in the scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelPlay;
using Xunit;

/// <summary>
/// Break blocks, pick items up, place blocks, hotbar and hand, doors and
/// beds. The player starts at (0.5, 10.9, 0.5) facing +z; "drag TouchPad 0 -400 0.5" aims at the
/// grass in front, (0, 9, 1).
/// </summary>
public class BlockTests
{
    static VoxelPlayEnvironment Env => VoxelPlayEnvironment.instance;
    static Player Player => Host.controller.player;

    /// <summary>
    /// Samples the centre of the integer cell by adding 0.5 on each axis, so At(0, 9, 1) reads the
    /// voxel spanning x 0..1, y 9..10, z 1..2; an empty voxel reads as "-" so assertions compare
    /// plain strings.
    /// </summary>
    static string At(int x, int y, int z)
    {
        var v = Env.GetVoxel(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f), false);
        return v.isEmpty ? "-" : v.type.name;
    }

    /// <summary>
    /// Reads the rotation at the same cell centre; the door tests read 1 for open and 0 for closed,
    /// and the bed test reads which way the head was turned.
    /// </summary>
    static int RotationAt(int x, int y, int z) => Env.GetVoxel(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f), false).rotation;

    /// <summary>Puts the items in the inventory and taps their hotbar slot.</summary>
    static void Give(string id, int quantity, int durability = -1)
    {
        // A negative durability falls back to the item's own durability, so Give("pickaxe", 1)
        // gives a fresh tool while durability: 1 gives one that breaks on its first use.
        Player.AddItem(Host.items[id], durability < 0 ? Host.items[id].durability : durability, quantity);
        // The slot tapped is the first inventory cell holding the item, built into a command such
        // as "tap Hotbar0", so the given item becomes the one held.
        Play.Run("tap Hotbar" + System.Array.FindIndex(Player.inventory, c => c.item == Host.items[id]));
    }

    /// <summary>
    /// Counts dropped items that have not been collected yet.
    /// </summary>
    static RecoverableVoxel[] Pickups => Object.FindObjectsOfType<RecoverableVoxel>();

    [Fact]
    public void StoneBreaksSlowlyWithoutADropBareHandedAndFastWithADropXpAndWearWithThePickaxe()
    {
        Play.World();
        Env.VoxelPlace(new Vector3(0, 11, 1), Host.voxels["stone"]);
        // A short upward drag moves the aim from the ground onto the stone at (0, 11, 1); five
        // seconds bare-handed is not enough to break it.
        Play.Run("drag TouchPad 0 -20 0.1", "hold ActionButton 5");
        Assert.Equal("stone", At(0, 11, 1));
        // Thirty-five seconds in all breaks it; the wait gives any drop time to appear, and none
        // does, nor any experience.
        Play.Run("hold ActionButton 30", "wait 3.5");
        Assert.Equal("-", At(0, 11, 1));
        Assert.Empty(Pickups);
        Assert.Equal(0, Env.experience);

        Env.VoxelPlace(new Vector3(0, 11, 1), Host.voxels["stone"]);
        // The pickaxe goes to slot 0, which the wear check at the end reads.
        Give("pickaxe", 1);
        Play.Run("drag TouchPad 0 -20 0.1", "hold ActionButton 2");
        Assert.Equal("stone", At(0, 11, 1));
        // Two seconds into the break the BreakCircle image shows part of its progress, between 0.1
        // and 0.6 of full.
        Assert.InRange(Host.Find("BreakCircle").GetComponent<Image>().fillAmount, 0.1f, 0.6f);
        Play.Run("hold ActionButton 4");
        Assert.Equal("-", At(0, 11, 1));
        Assert.Equal("stone", Assert.Single(Pickups).item.name);
        // Breaking stone with the right tool gives 5 experience, the same amount a placed block
        // gives in the placing test.
        Assert.Equal(5, Env.experience);
        Assert.Equal(19, Player.inventory[0].durability);
    }

    [Fact]
    public void ABrokenBlockIsPickedUpAndWhatDoesNotFitStaysOnTheGround()
    {
        Play.World();
        // The long downward drag aims at the grass at (0, 9, 1) in front of the player's feet;
        // four seconds bare-handed breaks it.
        Play.Run("drag TouchPad 0 -400 0.5", "hold ActionButton 4");
        Assert.Equal("-", At(0, 9, 1));
        // After 3.5 seconds the drop has been drawn into slot 0 and no pickup remains.
        Play.Run("wait 3.5");
        Assert.Contains("Hotbar0: grass 1", Play.Run("show"));
        Assert.Empty(Pickups);

        // Selecting slot 1 leaves the grass in slot 0; then 24 stacks of 64 dirt are dropped at
        // the player's feet.
        Play.Run("tap Hotbar1");
        Env.CreateRecoverableVoxel(new Vector3(0.5f, 10.5f, 0.5f), Host.items["dirt"], Color.white, quantity: 64 * 24);
        Play.Run("wait 3.5");
        // With slot 0 holding the grass, the other slots take 23 full stacks, 64 × 23 = 1472, and
        // a single pickup of 64 stays on the ground.
        Assert.Equal(64 * 23, Player.inventory.Skip(1).Sum(c => c.quantity));
        Assert.True(Player.CheckIfAvailable(Host.items["dirt"], 64 * 23));
        Assert.Equal(64, Assert.Single(Pickups).quantity);
    }

    [Fact]
    public void PlacingPutsTheSelectedBlockOnTheFaceAimedAtFacingThePlayerAndUsesOneFromTheSlot()
    {
        Play.World();
        Give("planks", 5);
        // A drag of 390 turns the player 60 degrees in the bed case below, so 587 is about a
        // quarter turn, to +x; the downward drag then aims at the ground there and the planks land
        // at (1, 10, 0).
        Play.Run("drag TouchPad 587 0 0.5", "drag TouchPad 0 -400 0.5", "tap ActionButton");
        Assert.Equal("planks", At(1, 10, 0));
        Assert.Equal(0, RotationAt(1, 10, 0));
        Assert.Equal(4, Player.inventory[0].quantity);
        // Placing gives 5 experience, and one plank is taken from the 5 in slot 0.
        Assert.Equal(5, Env.experience);
        // After removing slot 9, a plank added with the default -1 durability still counts as
        // available.
        Player.RemoveItem(9);
        Player.AddItem(Host.items["planks"], -1, 1);
        Assert.True(Player.CheckIfAvailable(Host.items["planks"], 1));
    }

    [Fact]
    public void PlacingKeepsOutOfThePlayerReplacesFloraPromotesDirtAndPutsTorchesOnEmptyCells()
    {
        Play.World();
        Give("dirt", 5);
        // The steepest drag aims at the player's own cell (0, 10, 0), so placement is refused:
        // nothing is placed and no dirt is used.
        Play.Run("drag TouchPad 0 -800 0.5", "tap ActionButton");
        Assert.Equal("-", At(0, 10, 0));
        Assert.Equal(5, Player.inventory[0].quantity);

        // The flower at (0, 10, 1) is aimed at by raising the view by 300, and the dirt takes the
        // flower's cell instead of going above it.
        Env.VoxelPlace(new Vector3(0, 10, 1), Host.voxels["flower"]);
        Play.Run("drag TouchPad 0 300 0.5", "tap ActionButton");
        Assert.Equal("dirt", At(0, 10, 1));

        // A second dirt on that dirt turns the lower block to grass rather than stacking, leaving
        // (0, 11, 1) empty; both placements used dirt, so 5 becomes 3.
        Play.Run("tap ActionButton");
        Assert.Equal("grass", At(0, 10, 1));
        Assert.Equal("-", At(0, 11, 1));
        Assert.Equal(3, Player.inventory[0].quantity);

        // The torches go to slot 1, after the dirt in slot 0, and fill the empty cell above the
        // grass.
        Give("torch", 2);
        Play.Run("tap ActionButton");
        Assert.Equal("torch", At(0, 11, 1));
        Assert.Equal(1, Player.inventory[1].quantity);
        // Once the torch is broken its cell takes a block again.
        Play.Run("hold ActionButton 3", "tap Hotbar0", "tap ActionButton");
        Assert.Equal("dirt", At(0, 11, 1));
        // Under water the cell is not empty: no torch, none used, no XP.
        var xp = Env.experience;
        // Standing here, the aim after the downward drag falls on a water cell; the half-second
        // wait comes after the torch is selected.
        Host.controller.transform.position = new Vector3(5, 7.9f, -2);
        Play.Run("tap Hotbar1", "wait 0.5", "drag TouchPad 0 -400 0.5", "tap ActionButton");
        // Comparing a tuple checks both at once: the torch count stays 1 and experience stays at
        // its value before the move.
        Assert.Equal((1, xp), (Player.inventory[1].quantity, Env.experience));
    }

    [Fact]
    public void TheSelectedSlotSetsTheHandItsStatsAndItsAnimation()
    {
        Play.World();
        // The hand model is the VoxelBlock under the controller; its top face shows the top
        // texture of the block held.
        var hand = Host.controller.GetComponentInChildren<VoxelBlock>();
        Player.ChangeQuickAccessIndex();
        Give("grass", 1);
        Assert.True(hand.top.enabled);
        Assert.Equal(Host.voxels["grass"].textureTop, hand.topMaterial.GetTexture("_MainTex"));
        Assert.Equal((int)ToolType.Block, Host.controller.animator.GetInteger("AnimEnum"));

        Give("pickaxe", 1);
        // With the pickaxe held, the plain damage is 3 at speed 0.5, and against wood it is 2 ×
        // 0.66667, compared to three decimals.
        Assert.Equal(3, Player.GetDamage());
        Assert.Equal(0.5f, Player.damageSpeed);
        Assert.Equal(2 * 0.66667f, Player.GetDamage(BlockMaterial.Wood, ToolType.Pickaxe, out _), 3);
        Assert.Equal((int)ToolType.Pickaxe, Host.controller.animator.GetInteger("AnimEnum"));

        // Hotbar2 is empty, so the hand is bare: plain damage 1 and 0.66667 with the hand against
        // no material.
        Play.Run("tap Hotbar2");
        Assert.Equal(1, Player.GetDamage());
        Assert.Equal(0.66667f, Player.GetDamage(BlockMaterial.None, ToolType.Hand, out _), 3);
        Assert.Equal((int)ToolType.Hand, Host.controller.animator.GetInteger("AnimEnum"));

        // Stone put in slot 7 is found by FindItem and brought to slot 2, which stays the selected
        // index.
        Player.inventory[7].ChangeItem(Host.items["stone"], 2);
        Player.FindItem(Host.voxels["stone"]);
        Assert.Equal((2, Host.items["stone"]), (Player.quickAccessSelectedIndex, Player.inventory[2].item));
    }

    [Fact]
    public void DamageDropsAndMaterialsFollowTheToolAndItsTierAndAToolBreaksAtZero()
    {
        Play.World();
        // With no tool held, the same pickaxe-type call on wood gives only 0.2 and no drop, so the
        // result also depends on the item held.
        Assert.Equal(0.2f, Player.GetDamage(BlockMaterial.Wood, ToolType.Pickaxe, out bool drops), 3);
        Assert.False(drops);
        Give("pickaxe", 1, durability: 1);
        // With the pickaxe held, stone gives 2 × 0.66667 and drops, iron only 2 × 0.2 with no
        // drop, and an axe against no material keeps 0.66667 and drops.
        Assert.Equal(2 * 0.66667f, Player.GetDamage(BlockMaterial.Stone, ToolType.Pickaxe, out drops), 3);
        Assert.True(drops);
        Assert.Equal(2 * 0.2f, Player.GetDamage(BlockMaterial.Iron, ToolType.Pickaxe, out drops), 3);
        Assert.False(drops);
        Assert.Equal(0.66667f, Player.GetDamage(BlockMaterial.None, ToolType.Axe, out drops), 3);
        Assert.True(drops);

        // BetterOREqual orders tiers: Diamond passes against Wood, equal tiers pass, Wood fails
        // against Iron, and None fails against Wood.
        Assert.True(BlockMaterial.Diamond.BetterOREqual(BlockMaterial.Wood));
        Assert.True(BlockMaterial.Stone.BetterOREqual(BlockMaterial.Stone));
        Assert.False(BlockMaterial.Wood.BetterOREqual(BlockMaterial.Iron));
        Assert.False(BlockMaterial.None.BetterOREqual(BlockMaterial.Wood));
        Assert.True(BlockMaterial.Wood.CanBurn() && BlockMaterial.Meat.CanBurn());
        Assert.False(BlockMaterial.Stone.CanBurn() || BlockMaterial.None.CanBurn());

        // The pickaxe has durability 1, so breaking the grass uses it up: slot 0 empties, the held
        // tool falls back to Hand and damage returns to 1.
        Play.Run("drag TouchPad 0 -400 0.5", "hold ActionButton 4");
        Assert.True(Player.inventory[0].IsEmpty());
        Assert.False(Player.CheckIfAvailable(Host.items["pickaxe"], 1));
        Assert.Equal(ToolType.Hand, Player.holdingTool);
        Assert.Equal(1, Player.GetDamage());
    }

    [Fact]
    public void ADoorOpensAndBreaksAsOneFromEitherHalfAndABedSetsTheSpawnPoint()
    {
        Play.World();
        Give("door", 1);
        // Placing a door at (0, 10, 1) also fills the cell above with its top half.
        Play.Run("drag TouchPad 0 -400 0.5", "tap ActionButton");
        Assert.Equal("door", At(0, 10, 1));
        Assert.Equal("door top", At(0, 11, 1));
        // Tapping the door opens it and both halves turn to rotation 1; the next tap closes it
        // again.
        Play.Run("tap ActionButton");
        Assert.Equal(1, RotationAt(0, 10, 1));
        Assert.Equal(1, RotationAt(0, 11, 1));
        Play.Run("tap ActionButton");
        Assert.Equal(0, RotationAt(0, 11, 1));
        // Raising the aim by 150 targets the top half, and tapping it opens both, so either half
        // works the pair.
        Play.Run("drag TouchPad 0 150 0.3", "tap ActionButton");
        Assert.Equal(1, RotationAt(0, 10, 1));
        Assert.Equal(1, RotationAt(0, 11, 1));
        // Holding breaks both halves together, and the experience is given once, 5 in all.
        Play.Run("hold ActionButton 6");
        Assert.Equal("-", At(0, 10, 1));
        Assert.Equal("-", At(0, 11, 1));
        Assert.Equal(5, Env.experience);

        Give("bed", 1);
        // Lowering the aim by 150 returns it to (0, 10, 1); the bed takes two cells, its head one
        // further along +z.
        Play.Run("drag TouchPad 0 -150 0.3", "tap ActionButton");
        Assert.Equal("bed", At(0, 10, 1));
        Assert.Equal("bed head", At(0, 10, 2));
        // Tapping the bed moves the spawn point over it: z equal to 1 to two decimals, y between
        // 10 and 11.
        Play.Run("tap ActionButton");
        Assert.Equal(1, Player.spawnPoint.z, 2);
        Assert.InRange(Player.spawnPoint.y, 10, 11);
        // Breaking the foot removes the head too.
        Play.Run("hold ActionButton 4");
        Assert.Equal("-", At(0, 10, 2));
        // Facing 60 degrees, nearer +x than +z, the bed and its head turn to +x.
        Give("bed", 1);
        // After the 60 degree turn the head lands at (2, 10, 0) with rotation 0.
        Play.Run("drag TouchPad 390 0 0.5", "tap ActionButton");
        Assert.Equal(("bed head", 0), (At(2, 10, 0), RotationAt(2, 10, 0)));
    }

    [Fact]
    public void ADoorPlacedOnFloraStandsInTheFlorasCellWithItsTopAbove()
    {
        Play.World();
        Give("door", 1);
        Env.VoxelPlace(new Vector3(0, 10, 1), Host.voxels["flower"]);
        // The first drag overshoots downward and the second brings the aim back up to the flower
        // at (0, 10, 1), the same pair as in the dirt test, so the door stands in the flower's
        // cell with its top at (0, 11, 1).
        Play.Run("drag TouchPad 0 -800 0.5", "drag TouchPad 0 300 0.5", "tap ActionButton");
        Assert.Equal(("door", "door top"), (At(0, 10, 1), At(0, 11, 1)));
    }

    [Fact]
    public void ADoorRegisteredWithoutItsPartnersPositionStillOpensAndGoesAsOne()
    {
        Play.World();
        // The voxels are placed directly, so nothing is registered until RegisterDoor gives the
        // bottom the top's chunk and index but Vector3.zero as the partner position.
        Env.VoxelPlace(new Vector3(0, 10, 1), Host.voxels["door"]);
        Env.VoxelPlace(new Vector3(0, 11, 1), Host.voxels["door top"]);
        Vector3 bottom = new Vector3(0.5f, 10.5f, 1.5f), top = bottom + Vector3.up;
        Env.GetVoxelIndex(bottom, out var chunk, out int index);
        Env.GetVoxelIndex(top, out var chunk2, out int index2);
        InteractablesManager.RegisterDoor(bottom, chunk, index, Vector3.zero, chunk2, index2);

        // Opening the bottom still turns the top, so the partner is reached through its chunk and
        // index alone.
        InteractablesManager.OpenDoor(bottom);
        Assert.Equal(1, RotationAt(0, 11, 1));
        // Once the bottom's entry is destroyed, opening from the top leaves the rotation as it
        // was.
        InteractablesManager.DestroyVoxel(VoxelType.Door, bottom);
        InteractablesManager.OpenDoor(top);
        Assert.Equal(1, RotationAt(0, 11, 1));

        // Registered first with no voxel index, then with a partner whose entry goes: the half opens alone.
        InteractablesManager.RegisterDoor(bottom, chunk, -1, top, chunk2, index2);
        InteractablesManager.RegisterDoor(bottom, chunk, index, top, null, -1);
        InteractablesManager.DestroyVoxel(VoxelType.Door, top);
        InteractablesManager.OpenDoor(bottom);
        // Opening twice toggles open then closed, so the bottom ends at 0.
        InteractablesManager.OpenDoor(bottom);
        Assert.Equal(0, RotationAt(0, 10, 1));
        // Pieces recorded from a point off the cell's centre go as one.
        InteractablesManager.AddVoxel(bottom - new Vector3(0.4f, 0.3f, 0.2f), chunk, index, Vector3.zero);
        InteractablesManager.AddVoxel(top, chunk2, index2, bottom);
        InteractablesManager.DestroyVoxel(bottom);
        Assert.Equal(("-", "-"), (At(0, 10, 1), At(0, 11, 1)));
    }
}

// Stand-in for the VoxelPlay engine: the definition assets (VoxelDefinition, ItemDefinition,
// WorldDefinition, BiomeDefinition, ModelDefinition) and RenderType, with the fields the game reads.
using UnityEngine;

namespace VoxelPlay {

	/// <summary>
	/// How a voxel is drawn. Water and CutoutCross (flora, torches) are not solid for the world
	/// collider; every other kind is.
	/// </summary>
	public enum RenderType {
		Opaque,
		Water,
		CutoutCross,
		Custom,
		CustomRotate
	}

	/// <summary>
	/// A kind of voxel. Saved games refer to it by name, so each needs its own name.
	/// </summary>
	[CreateAssetMenu (menuName = "Voxel Play/Voxel Definition")]
	public class VoxelDefinition : ScriptableObject {
		public string id;
		public RenderType renderType;
		public VoxelType type;
		/// <summary>Extra value of the game's voxel type (e.g. a table's grid or a chest's size).</summary>
		public int typeVariable;
		public Texture2D textureTop, textureSide, textureBottom;
		public Color diveColor = Color.white;

		[Header ("Breaking")]
		public int resistancePoints;
		public BlockMaterial requiredMaterial;
		public ToolType requiredTool;
		public bool canBeCollected = true;

		[Header ("Placing")]
		public bool placeFacingPlayer;
		/// <summary>Voxel this one turns into when the same kind is placed on top of it.</summary>
		public VoxelDefinition promotesTo;
		/// <summary>The other pieces of a model spanning more than one voxel, and where they go.</summary>
		public VoxelDefinition[] modelPieces = new VoxelDefinition[0];
		public Vector3 modelDirection;
		public Vector3 interactableOpenRotation, interactableCloseRotation;

		[Header ("Sounds")]
		public AudioClip[] footfalls;
		public AudioClip landingSound, buildSound, impactSound, destructionSound, openSound, closeSound;
	}

	[CreateAssetMenu (menuName = "Voxel Play/Item Definition")]
	public class ItemDefinition : ScriptableObject {
		public string id;
		public string title;
		public ITEM_CATEGORY category;
		public Sprite icon;
		public Mesh mesh;
		/// <summary>The voxel this item places, and the item a broken voxel of that kind drops.</summary>
		public VoxelDefinition voxelType;
		public int maxQuantity = 1;
		public int durability;
		public BlockMaterial material;
		public ToolType tool;
		public BlockMaterial toolMaterial;
		public int damage;
		public float speed = 1;
		/// <summary>Seconds one unit burns as furnace fuel.</summary>
		public float fireDurability;
	}

	[CreateAssetMenu (menuName = "Voxel Play/World Definition")]
	public class WorldDefinition : ScriptableObject {
		public int seed;

		/// <summary>
		/// Flat terrain: voxels below groundLevel are ground, the layer just under it is
		/// surfaceVoxel and the rest groundVoxel. Without them the world is empty.
		/// </summary>
		public int groundLevel;
		public VoxelDefinition surfaceVoxel, groundVoxel;

		/// <summary>Every other voxel the world uses (registered at start, so saved voxels find their kind).</summary>
		public VoxelDefinition[] voxelDefinitions;
		/// <summary>Every item of the world; their voxels are registered at start too.</summary>
		public ItemDefinition[] items;

		/// <summary>Game hours that pass per second of game time.</summary>
		public float dayCycleSpeed;

		public MobBase mobBase;
	}

	[CreateAssetMenu (menuName = "Voxel Play/Biome Definition")]
	public class BiomeDefinition : ScriptableObject {
	}

	[CreateAssetMenu (menuName = "Voxel Play/Model Definition")]
	public class ModelDefinition : ScriptableObject {
	}

}

using UnityEngine;

namespace VoxelPlay {

	/// <summary>
	/// Environment biomes
	/// </summary>
	[System.Serializable]
	public struct BiomeVegetation {
		/// <summary>
		/// Vegetation types in this biome
		/// </summary>
		public VoxelDefinition vegetation;
		/// <summary>
		/// Probability of include this vegetaion in colonized areas of this biome
		/// </summary>
		public float probability;
	}

	/// <summary>
	/// Environment biomes
	/// </summary>
	[System.Serializable]
	public struct BiomeTree {
		/// <summary>
		/// Tree types in this biome
		/// </summary>
		public ModelDefinition tree;
		/// <summary>
		/// Probability of include this vegetaion in colonized areas of this biome
		/// </summary>
		public float probability;
	}

	/// <summary>
	/// A zone within a biome
	/// </summary>
	[System.Serializable]
	public struct BiomeZone {
		/// <summary>
		/// Minimum elevation for this zone
		/// </summary>
		[Range (0, 1)]
		public float elevationMin;
		/// <summary>
		/// Maximum elevation for this zone
		/// </summary>
		[Range (0, 1)]
		public float elevationMax;
		/// <summary>
		/// Minimum moisture for this zone
		/// </summary>
		[Range (0, 1)]
		public float moistureMin;
		/// <summary>
		/// Maximum moisture for this zone
		/// </summary>
		[Range (0, 1)]
		public float moistureMax;
	}

	/// <summary>
	/// Biome ore
	/// </summary>
	[System.Serializable]
	public struct BiomeOre {
		/// <summary>
		/// Ore type
		/// </summary>
		public VoxelDefinition ore;

		/// <summary>
		/// Minimum ore cluster probability 
		/// </summary>
		[Range (0, 1)]
		public float probabilityMin;
		/// <summary>
		/// Maximum ore cluster probability
		/// </summary>
		[Range (0, 1)]
		public float probabilityMax;
		/// <summary>
		/// Ore appears from depthMin or by using the surface depth (eg. gold appears at the deepest layers)
		/// </summary>
		public bool startFromTop;
		/// <summary>
		/// From depth in world units. 0 is land level (the top terrain) 
		/// </summary>
		public int depthMin;
		/// <summary>
		/// To depth in world units. 0 is land level (the top terrain)
		/// </summary>
		public int depthMax;
	}

	/// <summary>
	/// The game's part of the environment: the player's services, experience and levels, item
	/// lookup, and the game's own files kept with the engine's save.
	/// </summary>
	public partial class VoxelPlayEnvironment {
		public IInventory playerInventory;
		public IExperience playerLevel;
		public CraftingRecipeBook craftingRecipeBook;
		public FPController player;
		public IButtonPressing buttonPressing;
		public PreloaderCircle preloader;
		public int maxScreenWidth = 1200;
		public bool worldLoaded;
		public int experience;

		/// <summary>
		/// Raised when level changes to a new value
		/// </summary>
		public event System.Action NewLevel;
		/// <summary>
		/// Raised on every assignment of levelPoints
		/// </summary>
		public event System.Action LevelPointsChanged;

		int _level, _levelPoints;

		public int level {
			get { return _level; }
			set {
				if (_level != value) {
					_level = value;
					if (NewLevel != null) NewLevel ();
				}
			}
		}

		public int levelPoints {
			get { return _levelPoints; }
			set {
				_levelPoints = value;
				if (LevelPointsChanged != null) LevelPointsChanged ();
			}
		}

		/// <summary>
		/// Items live in the world definition; an item's id matches its voxel's id. Null when none
		/// matches.
		/// </summary>
		public ItemDefinition GetItemByID (string id) {
			for (int k = 0; k < world.items.Length; k++) {
				if (world.items [k].id == id) return world.items [k];
			}
			return null;
		}

		public bool HasItemsInHand (ItemDefinition[] items) {
			for (int k = 0; k < items.Length; k++) {
				if (playerInventory.CheckHand (items [k])) return true;
			}
			return false;
		}

		/// <summary>
		/// The game's files sit beside the engine's save: path plus "Inv", "Exp", "Mobs"...
		/// </summary>
		partial void OnGameSaved (string path) {
			playerInventory.Save (path);
		}

		/// <summary>
		/// Also runs when there was no save to load, so the experience state starts at level 1.
		/// </summary>
		partial void OnGameLoaded (string path) {
			playerInventory.Load (path);
		}

		public void ResetGameBinary () {
			if (System.IO.File.Exists (savePath + ".bytes")) System.IO.File.Delete (savePath + ".bytes");
			playerInventory.Delete (savePath);
		}
	}

}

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

}

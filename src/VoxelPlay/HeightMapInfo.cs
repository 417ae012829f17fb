using UnityEngine;


namespace VoxelPlay {
    /// <summary>
    /// Height informatin when calling VoxelPlayEnvironment.GetHeightMap
    /// </summary>
    public struct HeightMapInfo {
        public float moisture;
        public int groundLevel;
        /// <summary>
        /// biome is a reference and is null in a default-constructed struct.
        /// </summary>
        public BiomeDefinition biome;
    }

}

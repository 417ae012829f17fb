using System;
using UnityEngine;

namespace VoxelPlay {
    /// <summary>
    /// Color to voxel map
    /// </summary>
    [Serializable]
    public struct ColorToVoxelMapEntry {
        /// <summary>
        /// Color negative alpha used in the generator procedure
        /// </summary>
        public Color32 color;
        /// <summary>
        /// VoxelIndex
        /// </summary>
        public VoxelDefinition voxelDefinition;
    }
}

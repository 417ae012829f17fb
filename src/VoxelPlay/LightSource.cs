using UnityEngine;

namespace VoxelPlay {
    /// <summary>
    /// Structure that stores lighting information for a pixel
    /// </summary>
    public struct LightSource {
        /// <summary>
        /// In a default-constructed struct gameObject is null and voxelIndex is 0.
        /// </summary>
        public GameObject gameObject;
        public int voxelIndex;
        public VoxelHitInfo hitInfo;
    }

}

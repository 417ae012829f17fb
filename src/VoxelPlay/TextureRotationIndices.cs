using UnityEngine;


namespace VoxelPlay {
    /// <summary>
    /// Internal use only. Helper class to find texture mappings per direction in O(1)
    /// </summary>
    public struct TextureRotationIndices {
        /// <summary>
        /// In a default-constructed struct every index is 0, as is each xyzw component.
        /// </summary>
        public int forward, right, back, left;
        public Vector4 xyzw;
    }
}

namespace VoxelPlay {

    /// <summary>
    /// Enum of the chunk rendering states
    /// </summary>
    public enum CHUNK_RENDER_STATE : byte {
        /// <summary>
        /// Stored as a byte; Pending is 0, the state of an unassigned field.
        /// </summary>
        Pending,
        RenderingRequested,
        RenderingComplete
    }

}

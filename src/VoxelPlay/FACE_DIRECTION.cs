namespace VoxelPlay {
	/// <summary>
	/// Defines directional values
	/// </summary>
	public enum FACE_DIRECTION {
		/// <summary>
		/// Values run 0 to 5 in this order; reordering changes every stored value.
		/// </summary>
		Top,
		Bottom,
		Left,
		Right,
		Forward,
		Back
	};
}

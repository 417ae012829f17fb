namespace VoxelPlay  {

	/// <summary>
	/// Pre-configured skybox cubemaps
	/// </summary>
	public enum VOXELPLAY_SKYBOX {
		/// <summary>
		/// UserDefined is 0, the value an unassigned VOXELPLAY_SKYBOX field holds.
		/// </summary>
		UserDefined,
		Earth,
		Space,
		EarthSimplified,
		EarthNightCubemap,
		EarthDayNightCubemap

	}

}

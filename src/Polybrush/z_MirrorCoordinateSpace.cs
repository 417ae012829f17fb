namespace Polybrush
{
	/// <summary>
	/// When calculating mirror paint, what coordinate space to use?
	/// </summary>
	public enum z_MirrorCoordinateSpace
	{
		/// <summary>
		/// World is 0, the value an unassigned z_MirrorCoordinateSpace field holds.
		/// </summary>
		World,
		Camera
	}
}

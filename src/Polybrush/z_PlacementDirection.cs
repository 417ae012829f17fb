namespace Polybrush
{
	/// <summary>
	/// Used when the z_Placement tool is placing objects in the scene.
	/// </summary>
	public enum z_PlacementDirection
	{
		/// <summary>
		/// SurfaceNormal is 0, the value an unassigned z_PlacementDirection field holds.
		/// </summary>
		SurfaceNormal,
		Up,
		Down,
		Left,
		Right,
		Forward,
		Backward
	}
}

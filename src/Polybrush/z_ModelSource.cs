namespace Polybrush
{
	/// <summary>
	/// What are we editing? Assets, Scene objects, or Procedural?
	/// </summary>
	public enum z_ModelSource
	{
		/// <summary>
		/// Imported is 0, the value an unassigned z_ModelSource field holds.
		/// </summary>
		Imported,
		Asset,
		Scene,
		AdditionalVertexStreams
	}
}

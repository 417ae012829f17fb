namespace Polybrush
{
	/// <summary>
	/// What type of component are we deal wit here?
	/// In a custom Vector4 channel stream, will it be XY, RGBA or UV? Using this will determine component count and naming.
	/// </summary>
	public enum z_ComponentIndexType
	{
		/// <summary>
		/// Vector is 0, the value an unassigned z_ComponentIndexType field holds.
		/// </summary>
		Vector,
		Color,
		Index
	}
}

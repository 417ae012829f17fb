using System;

namespace Polybrush
{
	/// <summary>
	/// What axis (if any) to mirror paint operations along.
	/// </summary>
	[Flags]
	public enum z_BrushMirror
	{
		/// <summary>
		/// Flags, so axes combine with bitwise OR; for example, X | Z is 5.
		/// </summary>
		None = 0,
		X = 1,
		Y = 2,
		Z = 4
	}
}

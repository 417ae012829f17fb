using System;

namespace Polybrush
{
	/// <summary>
	/// What elements to highlight when rendering Polybrush model selection.
	/// Read and write to z_EditorCore.selectionRender.
	/// </summary>
	[Flags]
	public enum z_SelectionRenderState
	{
		/// <summary>
		/// Flags, so Wireframe | Outline is 3 and both highlights apply.
		/// </summary>
		None = 0,
		Wireframe = 1,
		Outline = 2
	}
}

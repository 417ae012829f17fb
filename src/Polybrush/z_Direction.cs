/*
 * Direction sources: brush normal, vertex normal, or the Up, Right, Forward axes.
 */
namespace Polybrush
{
	public enum z_Direction
	{
		BrushNormal,
		VertexNormal,
		Up,
		Right,
		Forward
	}
}

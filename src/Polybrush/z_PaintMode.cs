/*
 * Paint modes Brush, Fill and Flood, with implicit values 0, 1, 2.
 */
namespace Polybrush
{
	public enum z_PaintMode
	{
		Brush,
		Fill,
		Flood
	}
}

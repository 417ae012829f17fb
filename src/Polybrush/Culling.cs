/*
 * Face culling choices Back, Front and FrontBack, numbered as powers of two.
 */
namespace Polybrush
{
	public enum Culling
	{
		Back = 1,
		Front = 2,
		FrontBack = 4
	}
}

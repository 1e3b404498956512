/*
 * Buildable stages numbered in order: placing, placed, building, built.
 */
namespace Planetbase
{
	public enum BuildableState
	{
		Placing = 0,
		Placed = 1,
		Building = 2,
		Built = 3
	}
}

/*
 * Resources carried on grids, power and water; Count is 2.
 */
namespace Planetbase
{
	public enum GridResource
	{
		Power = 0,
		Water = 1,
		Count = 2
	}
}

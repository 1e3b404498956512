/*
 * Where something is: interior, exterior, or unknown.
 */
namespace Planetbase
{
	public enum Location
	{
		Interior = 0,
		Exterior = 1,
		Unknown = 2
	}
}

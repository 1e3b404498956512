/*
 * Two connection kinds: Regular, the zero default, and Cable.
 */
namespace Planetbase
{
	public enum ConnectionType
	{
		Regular = 0,
		Cable = 1
	}
}

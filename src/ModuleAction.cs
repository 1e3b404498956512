/*
 * Module action phases: ambient, turn start, loop and end, and release.
 */
namespace Planetbase
{
	public enum ModuleAction
	{
		Ambient = 0,
		TurnStart = 1,
		TurnLoop = 2,
		TurnEnd = 3,
		Release = 4
	}
}

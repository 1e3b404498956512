/*
 * Three alert levels, numbered from no alert up to red.
 */
namespace Planetbase
{
	public enum AlertState
	{
		NoAlert = 0,
		YellowAlert = 1,
		RedAlert = 2
	}
}

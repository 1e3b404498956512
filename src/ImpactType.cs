/*
 * Two kinds of impact: meteor and lightning.
 */
namespace Planetbase
{
	public enum ImpactType
	{
		Meteor = 0,
		Lightning = 1
	}
}

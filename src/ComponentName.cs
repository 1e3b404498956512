/*
 * Names four components: metal and bioplastic processors, treadmill and semiconductor foundry.
 */
namespace Planetbase
{
	public enum ComponentName
	{
		MetalProcessor = 0,
		BioplasticProcessor = 1,
		Treadmill = 2,
		SemiconductorFoundry = 3
	}
}

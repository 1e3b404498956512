/*
 * Registers the four planet classes in the order D, F, M, S, and PlanetManager indexes into that
 * order.
 */
namespace Planetbase
{
	public class PlanetList : TypeList<Planet, PlanetList>
	{
		public const int PlanetCount = 3;
		
		public PlanetList()
		{
			add(new PlanetClassD());
			add(new PlanetClassF());
			add(new PlanetClassM());
			add(new PlanetClassS());
		}
	}
}

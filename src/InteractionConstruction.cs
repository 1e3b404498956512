namespace Planetbase
{
	// InteractionConstructions are interactions operating on constructions (buildings in final shape)
	public abstract class InteractionConstruction : Interaction
	{
		protected InteractionConstruction()
		{
		}
	}
}

namespace Planetbase
{
	// InteractionBuildables are interactions operating on buildables (structures or structure components) in one way or another.
	public abstract class InteractionBuildable : Interaction
	{
		protected InteractionBuildable()
		{
		}
	}
}

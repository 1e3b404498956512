namespace Planetbase
{
	// InteractionCharacters are interactions operating on characters.
	public abstract class InteractionCharacters : Interaction
	{
		protected InteractionCharacters()
		{
		}
	}
}

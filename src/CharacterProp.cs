/*
 * Props a character can hold; Count equals the five props listed.
 */
namespace Planetbase
{
	public enum CharacterProp
	{
		Fork = 0,
		Knife = 1,
		Pad = 2,
		Welder = 3,
		Gun = 4,
		Count = 5
	}
}

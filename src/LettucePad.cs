/*
 * Defines a fast lettuce pad on the VegetablePad base, with three lettuce production entries and
 * high pad work plus note-taking animations.
 */
namespace Planetbase
{
	public class LettucePad : VegetablePad
	{
		public LettucePad()
		{
			mFlags |= ComponentType.FlagFastProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Lettuce);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Lettuce);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Lettuce);

			// Run again so the tooltip includes the fast production line set above.
			initStrings();
		}
	}
}

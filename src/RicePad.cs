/*
 * Defines a fast rice pad on the starchy base; the fast flag cuts its 540 period to 405 and its
 * 720 decay to 540.
 */
namespace Planetbase
{
	public class RicePad : VegetablePadStarchy
	{
		public RicePad()
		{
			mFlags |= ComponentType.FlagFastProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Rice);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Rice);
			this.addResourceProduction<Starch>();

			initStrings();
		}
	}
}

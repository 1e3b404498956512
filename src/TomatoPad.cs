/*
 * Defines a fast tomato pad with three tomato production entries; the fast flag turns its 540
 * period into 405.
 */
namespace Planetbase
{
	public class TomatoPad : VegetablePad
	{
		public TomatoPad()
		{
			mFlags |= ComponentType.FlagFastProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadLow);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);

			initStrings();
		}
	}
}

/*
 * Defines a slow mushroom pad with three mushroom production entries; the slow flag turns its 540
 * period into 675 and its 720 decay into 900.
 */
namespace Planetbase
{
	public class MushroomPad : VegetablePad
	{
		public MushroomPad()
		{
			mFlags |= ComponentType.FlagSlowProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Mushrooms);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Mushrooms);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Mushrooms);

			initStrings();
		}
	}
}

/*
 * Defines a normal-speed potato pad on the starchy base, producing two potato entries and one
 * starch entry with unscaled timers.
 */
namespace Planetbase
{
	public class PotatoPad : VegetablePadStarchy
	{
		public PotatoPad()
		{
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Potatoes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Potatoes);
			this.addResourceProduction<Starch>();

			initStrings();
		}
	}
}

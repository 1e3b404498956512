/*
 * Defines a normal-speed wheat pad on the starchy base, with two wheat entries and one starch
 * entry.
 */
namespace Planetbase
{
	public class WheatPad : VegetablePadStarchy
	{
		public WheatPad()
		{
			addUsageAnimation(CharacterAnimationType.WorkPadLow);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Wheat);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Wheat);
			this.addResourceProduction<Starch>();

			initStrings();
		}
	}
}

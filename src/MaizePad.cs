/*
 * Defines a slow maize pad on the starchy base, producing two maize entries plus one starch entry,
 * which also earns it the starchy tooltip line.
 */
namespace Planetbase
{
	public class MaizePad : VegetablePadStarchy
	{
		public MaizePad()
		{
			mFlags |= ComponentType.FlagSlowProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadLow);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Maize);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Maize);
			this.addResourceProduction<Starch>();
			
			initStrings();
		}
	}
}

/*
 * Defines a fast onion pad unlocked by the GM onions tech; it adds four onion production entries,
 * one more than OnionPad, and uses the high pad animation.
 */
namespace Planetbase
{
	public class GmOnionPad : VegetablePad
	{
		public GmOnionPad()
		{
			mFlags |= ComponentType.FlagFastProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);

			mRequiredTech = TypeList<Tech, TechList>.find<TechGmOnions>();

			initStrings();
		}
	}
}

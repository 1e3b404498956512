/*
 * Defines a fast tomato pad unlocked by the GM tomatoes tech; it adds four tomato production
 * entries, one more than TomatoPad, and uses the low pad animation.
 */
namespace Planetbase
{
	public class GmTomatoPad : VegetablePad
	{
		public GmTomatoPad()
		{
			mFlags |= ComponentType.FlagFastProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadLow);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Tomatoes);

			mRequiredTech = TypeList<Tech, TechList>.find<TechGmTomatoes>();

			initStrings();
		}
	}
}

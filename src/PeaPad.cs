/*
 * Defines a fast pea pad on the starchy base, with two pea entries and one starch entry, loading
 * the prefab PrefabPadStarchyPea.
 */
namespace Planetbase
{
	public class PeaPad : VegetablePadStarchy
	{
		public PeaPad()
		{
			mFlags |= ComponentType.FlagFastProduction;
			addUsageAnimation(CharacterAnimationType.WorkPadLow);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Peas);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Peas);
			this.addResourceProduction<Starch>();

			initStrings();
		}
	}
}

/*
 * Defines a normal-speed onion pad with three onion production entries, loading the prefab
 * PrefabPadOnion through the pad base.
 */
namespace Planetbase
{
	public class OnionPad : VegetablePad
	{
		public OnionPad()
		{
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Onions);

			initStrings();
		}
	}
}

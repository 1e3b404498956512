/*
 * Defines a normal-speed radish pad with three radish production entries, so its period stays at
 * 540 and its decay at 720.
 */
namespace Planetbase
{
	public class RadishPad : VegetablePad
	{
		public RadishPad()
		{
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			this.addResourceProduction<Vegetables>(ResourceSubtype.Radishes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Radishes);
			this.addResourceProduction<Vegetables>(ResourceSubtype.Radishes);

			initStrings();
		}
	}
}

/*
 * Configures the robotics facility, sizes 1 to 2, with bot repair and workshop components, and
 * requiring a factory.
 */
namespace Planetbase
{
  public class ModuleTypeRoboticsFacility
      : ModuleType
  {
    public ModuleTypeRoboticsFacility()
    {
      this.mComponentTypes = new ComponentType[2]
      {
        TypeList<ComponentType, ComponentTypeList>.find<BotAutoRepair>(),
        TypeList<ComponentType, ComponentTypeList>.find<BotWorkshop>()
      };
      this.mIcon = loadIcon();
      // Its power generation of -3000 is three times that of most interior modules here.
      this.mPowerGeneration = -3000;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mFlags = 1058864;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      this.mRequiredStructure.set<ModuleTypeFactory>();
      this.initStrings();
      this.mRelatedPanel = ModuleType.Panel.ManufacturingLimits;
    }
  }
}

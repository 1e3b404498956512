/*
 * Configures the dorm, sizes 1 to 2, which holds bunks with a normal layout and requires an oxygen
 * generator.
 */
namespace Planetbase
{
  public class ModuleTypeDorm
      : ModuleType
  {
    public ModuleTypeDorm()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mComponentTypes = new ComponentType[1]
      {
        TypeList<ComponentType, ComponentTypeList>.find<Bunk>()
      };
      this.mFlags = 33808;
      this.mLayoutType = ModuleType.LayoutType.Normal;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
    }
  }
}

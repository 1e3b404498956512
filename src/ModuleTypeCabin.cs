/*
 * Configures the cabin, sizes 0 to 1, which holds beds and requires a dorm.
 */
namespace Planetbase
{
  public class ModuleTypeCabin
      : ModuleType
  {
    public ModuleTypeCabin()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mComponentTypes = new ComponentType[1]
      {
        TypeList<ComponentType, ComponentTypeList>.find<Bed>()
      };
      // This is the same flag value the dorm uses.
      this.mFlags = 33808;
      this.mRequiredStructure.set<ModuleTypeDorm>();
      this.initStrings();
    }
  }
}

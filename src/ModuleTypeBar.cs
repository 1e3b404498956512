/*
 * Configures the bar module, sizes 1 to 2, with a cross layout and a canteen as its required
 * structure.
 */
namespace Planetbase
{
  public class ModuleTypeBar
      : ModuleType
  {
    public ModuleTypeBar()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      // Five component types can be placed inside, and each is looked up once by type when this
      // constructor runs.
      this.mComponentTypes = new ComponentType[5]
      {
        TypeList<ComponentType, ComponentTypeList>.find<DrinksMachine>(),
        TypeList<ComponentType, ComponentTypeList>.find<BarTable>(),
        TypeList<ComponentType, ComponentTypeList>.find<BarTableNoChairs>(),
        TypeList<ComponentType, ComponentTypeList>.find<VideoScreen>(),
        TypeList<ComponentType, ComponentTypeList>.find<DrinkingFountain>()
      };
      this.mFlags = 141360;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      this.mRequiredStructure.set<ModuleTypeCanteen>();
      this.initStrings();
    }
  }
}

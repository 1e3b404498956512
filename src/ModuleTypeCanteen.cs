namespace Planetbase
{
  /// <summary>
  /// Canteen: the colony's eating place, with meal makers, tables, screens and fountains in a
  /// cross layout; the bar requires it.
  /// </summary>
  public class ModuleTypeCanteen
      : ModuleType
  {
    public ModuleTypeCanteen()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mComponentTypes = new ComponentType[5]
      {
        TypeList<ComponentType, ComponentTypeList>.find<MealMaker>(),
        TypeList<ComponentType, ComponentTypeList>.find<Table>(),
        TypeList<ComponentType, ComponentTypeList>.find<TableSmall>(),
        TypeList<ComponentType, ComponentTypeList>.find<VideoScreen>(),
        TypeList<ComponentType, ComponentTypeList>.find<DrinkingFountain>()
      };
      // Same flags as the bar.
      this.mFlags = 141360;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
    }
  }
}

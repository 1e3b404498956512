namespace Planetbase
{
  /// <summary>
  /// Multi dome: a large recreation dome with benches, plants, exercise machines, screens and
  /// fountains in a cross layout, sizes 1 to 3.
  /// </summary>
  public class ModuleTypeMultiDome
      : ModuleType
  {
    public ModuleTypeMultiDome()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 3;
      this.mComponentTypes = new ComponentType[6]
      {
        TypeList<ComponentType, ComponentTypeList>.find<Bench>(),
        TypeList<ComponentType, ComponentTypeList>.find<DecorativePlant>(),
        TypeList<ComponentType, ComponentTypeList>.find<Treadmill>(),
        TypeList<ComponentType, ComponentTypeList>.find<ExerciseBar>(),
        TypeList<ComponentType, ComponentTypeList>.find<VideoScreen>(),
        TypeList<ComponentType, ComponentTypeList>.find<DrinkingFountain>()
      };
      this.mFlags = ModuleType.FlagDome | ModuleType.FlagLightAtNight | ModuleType.FlagWalkable | ModuleType.FlagSnapComponents;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
    }
  }
}

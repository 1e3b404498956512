namespace Planetbase
{
  /// <summary>
  /// Sick bay: beds where sick colonists lie while their condition is treated, and cabinets for
  /// medical supplies, sizes 0 to 1.
  /// </summary>
  public class ModuleTypeSickBay
      : ModuleType
  {
    public ModuleTypeSickBay()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mComponentTypes = new ComponentType[2]
      {
        TypeList<ComponentType, ComponentTypeList>.find<SickBayBed>(),
        TypeList<ComponentType, ComponentTypeList>.find<MedicalCabinet>()
      };
      this.mFlags = ModuleType.FlagDome | ModuleType.FlagLightAtNight | ModuleType.FlagWalkable;
      this.mLayoutType = ModuleType.LayoutType.Normal;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
    }
  }
}

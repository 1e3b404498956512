/*
 * Configures the lab, sizes 0 to 1, holding workbenches and tissue synthesizers, and linked to the
 * manufacturing limits panel.
 */
namespace Planetbase
{
  public class ModuleTypeLab
      : ModuleType
  {
    public ModuleTypeLab()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mLayoutType = ModuleType.LayoutType.Normal;
      this.mComponentTypes = new ComponentType[2]
      {
        TypeList<ComponentType, ComponentTypeList>.find<Workbench>(),
        TypeList<ComponentType, ComponentTypeList>.find<TissueSynthesizer>()
      };
      this.mFlags = 1050672;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
      this.mRelatedPanel = ModuleType.Panel.ManufacturingLimits;
    }
  }
}

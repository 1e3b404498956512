using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
  /// <summary>
  /// Bio dome: a farming module with crop pads and trees laid out in a cross.
  /// </summary>
  public class ModuleTypeBioDome
      : ModuleType
  {
    public ModuleTypeBioDome()
    {
      // Order of the component slots is the order offered for placement.
      this.mComponentTypes = new ComponentType[15]
      {
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<PeaPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<RicePad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<PotatoPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<WheatPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<MaizePad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<TomatoPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<LettucePad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<OnionPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<RadishPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<MushroomPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<MedicinalPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<PineTree>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<OakTree>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<GmTomatoPad>(),
        (ComponentType) TypeList<ComponentType, ComponentTypeList>.find<GmOnionPad>()
      };
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 3;
      this.mExtraSize = 4;
      this.mExtraSizeTech = (Tech) TypeList<Tech, TechList>.find<TechFarmDome>();
      this.mFlags = 1058864;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      // Layout constants: num1 is the pad span, num2 the row step, and num3 the inner offset from
      // the centre.
      float num1 = 2f;
      float num2 = 1f;
      float num3 = 1.25f;
      // num4 = 1.25 + 2 = 3.25, the first row just past the inner pads.
      float num4 = num3 + num1;
      // Indexed by module size. Index 0 stays null because the minimum size is 1.
      this.mResourcePositions = new List<Vector2>[5];
      List<Vector2> vector2List1 = new List<Vector2>();
      // Size 1 gets points at (1.25, 3.25) and (3.25, 1.25), each mirrored into all four
      // quadrants.
      ModuleType.addQuadrantPositions(vector2List1, num3, num4);
      ModuleType.addQuadrantPositions(vector2List1, num4, num3);
      this.mResourcePositions[1] = vector2List1;
      List<Vector2> vector2List2 = new List<Vector2>();
      ModuleType.addQuadrantPositions(vector2List2, num4, num4);
      ModuleType.addQuadrantPositions(vector2List2, num4, num4 + num2);
      ModuleType.addQuadrantPositions(vector2List2, num4 + num2, num4);
      this.mResourcePositions[2] = vector2List2;
      List<Vector2> vector2List3 = new List<Vector2>();
      // num5 = 3.25 + 2 + 0.1 = 5.35; the extra 0.1 keeps the outer ring clear of the pads.
      float num5 = num4 + num1 + 0.1f;
      ModuleType.addQuadrantPositions(vector2List3, num4, num5);
      ModuleType.addQuadrantPositions(vector2List3, num4 + num2, num5);
      ModuleType.addQuadrantPositions(vector2List3, num5, num4);
      ModuleType.addQuadrantPositions(vector2List3, num5, num4 + num2);
      this.mResourcePositions[3] = vector2List3;
      List<Vector2> vector2List4 = new List<Vector2>();
      // Size 4 repeats the size 3 points and adds an extra row outward on each axis, at 5.35 + 1 =
      // 6.35.
      ModuleType.addQuadrantPositions(vector2List4, num4, num5);
      ModuleType.addQuadrantPositions(vector2List4, num4, num5 + num2);
      ModuleType.addQuadrantPositions(vector2List4, num4 + num2, num5);
      ModuleType.addQuadrantPositions(vector2List4, num5, num4);
      ModuleType.addQuadrantPositions(vector2List4, num5, num4 + num2);
      ModuleType.addQuadrantPositions(vector2List4, num5 + num2, num4);
      this.mResourcePositions[4] = vector2List4;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      // Five base cost entries, one for each size slot 0 to 4.
      this.mBaseCosts = new int[5]{ 0, 2, 5, 7, 10 };
      this.initStrings();
    }
  }
}

/*
 * Defines the ordered script of the guided tutorial: a base class holds a list of stages, and a
 * subclass constructor fills that list in play order. Each stage has a name, an optional icon and
 * the tasks the player must finish. TutorialStage turns the stage name into the string keys for
 * its title and messages. TutorialManager reads the list through getStages and walks it by index.
 * It also uses the preset positions on build tasks to show reference models. The order of stages,
 * and of tasks within a stage, is the order the player meets them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Base holder for a tutorial script; a subclass adds its stages to mStages in its constructor.
    /// </summary>
    public class Tutorial
    {
        /// <summary>
        /// Stages in play order. TutorialManager indexes into this list: index 0 is the first stage
        /// shown, and moving past the last index completes the tutorial.
        /// </summary>
        protected List<TutorialStage> mStages = new List<TutorialStage>();

        /// <summary>
        /// Returns mStages itself rather than a copy, so callers read the same list the constructor
        /// filled.
        /// </summary>
        public List<TutorialStage> getStages()
        {
            return mStages;
        }
    }

    public class BasicTutorial : Tutorial
    {
        /// <summary>
        /// World position handed out by TutorialManager.getLandingLocation. It is static, so it can
        /// be read without building the stage list.
        /// </summary>
        public static readonly Vector3 LandingLocation = new Vector3(941.5f, 0.0f, 917.1f);

        /// <summary>
        /// Builds all 22 stages in sequence. Module and component types are looked up once here
        /// with TypeList.find, and each task keeps those type objects from then on.
        /// </summary>
        public BasicTutorial()
        {
            { // Stage
                // A stage with no tasks: isDone is true for an empty task list, so it advances as
                // soon as its numbered messages have been clicked through.
                TutorialStage stage = new TutorialStage("welcome");
                mStages.Add(stage);
            }

            { // Stage
                // Each camera task records the camera's starting state on its first update. It
                // completes once the player moves the camera more than 1 unit or turns it more
                // than 5 degrees away from that state.
                TutorialStage stage = new TutorialStage("camera");
                stage.addTask(new TutorialTaskPanCamera());
                stage.addTask(new TutorialTaskRotateCamera());
                mStages.Add(stage);
            }

            { // Stage
                // The icon is a static resource here; later stages such as airlock and canteen use
                // their module type's own icon instead.
                TutorialStage stage = new TutorialStage("structures", ResourceList.StaticIcons.BuildInterior);
                // The preset position lets TutorialManager place a reference model of this module
                // at that spot while the player is placing one of this type.
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeOxygenGenerator>(), new Vector3(939.0f, 0.0f, 951.0f)));
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("power", ResourceList.StaticIcons.PowerGeneration);
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>(), new Vector3(919.0f, 0.0f, 950.0f)));
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("connections", ResourceList.StaticIcons.Connection);
                // The two module types only supply names for the task text. Completion checks
                // whether the whole grid is connected, not these two modules in particular.
                stage.addTask(new TutorialTaskConnectStructures(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeOxygenGenerator>()));
                // Listed after the connect task, so it only becomes waiting once that task is
                // done. TutorialStage.update passes allPreviousDone as false to every task after
                // one that is neither done nor waiting.
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("water", ResourceList.StaticIcons.Water);
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeWaterExtractor>(), new Vector3(915.0f, 0.0f, 932.0f)));
                // No module types are given, so the task text falls back to asking the player to
                // connect all structures.
                stage.addTask(new TutorialTaskConnectStructures());
                mStages.Add(stage);
            }

            { // Stage
                // Stage icon comes from the airlock module type itself rather than from the static
                // icon set.
                TutorialStage stage = new TutorialStage("airlock", TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeAirlock>().getIcon());
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeAirlock>(), new Vector3(958.0f, 0.0f, 951.0f)));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("canteen", TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeCanteen>().getIcon());
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeCanteen>(), new Vector3(942.0f, 0.0f, 972.0f)));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("components");
                // All three components target the canteen. Because consecutive tasks share that
                // module, TutorialManager draws a single selection arrow over it rather than
                // three.
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<Table>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeCanteen>()));
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<VideoScreen>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeCanteen>()));
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<DrinkingFountain>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeCanteen>()));
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("tops");
                // Completed by turning off the tops of an operational oxygen generator, the module
                // the structures stage asked for.
                stage.addTask(new TutorialTaskHideTops());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("dead_ends", ResourceList.StaticIcons.DeadEnd);
                // The connect task sits between the dorm and its bunk, so the bunk task is offered
                // as soon as the dorm is placed. The wait task only starts once the connect task
                // is done.
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeDorm>(), new Vector3(923.0f, 0.0f, 976.0f)));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<Bunk>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeDorm>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("power_storage");
                // Size 1 is passed explicitly instead of the minimum size. When 1 differs from the
                // type's minimum, the task text names the size through the size_1 string.
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypePowerCollector>(), 1, new Vector3(921.0f, 0.0f, 913.0f)));
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeWindTurbine>(), 1, new Vector3(900.0f, 0.0f, 920.0f)));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("food");
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeBioDome>(), new Vector3(948.0f, 0.0f, 990.0f)));
                stage.addTask(new TutorialTaskConnectStructures());
                // Pads go in the bio dome while the meal maker goes in the canteen. The arrow
                // logic therefore shows one arrow over the bio dome and one over the canteen.
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<TomatoPad>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeBioDome>()));
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<OnionPad>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeBioDome>()));
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<MealMaker>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeCanteen>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("recycle");
                // Finishes once no colony ship is left.
                stage.addTask(new TutorialTaskRecycleColonyShip());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("mine");
                // Mine gets a preset position but no wait-for-construction task, so the stage can
                // end while the mine is still being built.
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeMine>(), new Vector3(984f, 0.0f, 948.7f)));
                stage.addTask(new TutorialTaskConnectStructures());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("processing_plant");
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeProcessingPlant>(), new Vector3(930.0f, 0.0f, 996.0f)));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<MetalProcessor>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeProcessingPlant>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("bioplastic");
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<BioplasticProcessor>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeProcessingPlant>()));
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<RicePad>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeBioDome>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("spares");
                // No preset position is given, so the default zero vector makes
                // TutorialManager.isModuleTypePreset return false and no reference model is shown.
                // The same applies to the sick bay, lab and landing pad stages below.
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>()));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<SparesWorkshop>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("health");
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSickBay>()));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<SickBayBed>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSickBay>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("medical_supplies");
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeLab>()));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<Workbench>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeLab>()));
                // The medicinal pad goes into the bio dome built in the food stage, not into the
                // new lab.
                stage.addTask(new TutorialTaskBuildComponent(TypeList<ComponentType, ComponentTypeList>.find<MedicinalPad>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeBioDome>()));
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                TutorialStage stage = new TutorialStage("arrivals");
                stage.addTask(new TutorialTaskBuildModule(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeLandingPad>()));
                stage.addTask(new TutorialTaskConnectStructures());
                stage.addTask(new TutorialTaskWaitForConstruction());
                mStages.Add(stage);
            }

            { // Stage
                // Last stage, with no tasks. Once it advances, the stage index equals the list
                // count and TutorialManager.nextMessage completes the tutorial.
                TutorialStage stage = new TutorialStage("final");
                mStages.Add(stage);
            }
        }
    }
}

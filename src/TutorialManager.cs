/*
 * Runs the tutorial while the game plays. It walks BasicTutorial's stages by index, feeds the GUI
 * message and action callbacks, and highlights the buttons and modules that the current tasks
 * need. update runs every frame and lets the current stage refresh its tasks; roughly every 1.687
 * seconds it calls tick, which starts the tutorial, spots a finished stage and, one tick later,
 * shows that stage's post message or advances. Within a stage, mSubstageIndex counts up through
 * numbered messages the player clicks past. It becomes -1 while tasks are being worked on and -2
 * while the post message is shown. init must run before update, because the stage list and
 * callbacks are set there.
 */
using UnityEngine;

namespace Planetbase
{
    public class TutorialManager
    {
        /// <summary>
        /// Substage value once a stage's numbered messages are exhausted and its tasks are in
        /// progress.
        /// </summary>
        private const int SubstageWaitingForAction = -1;
        /// <summary>
        /// Substage value while the stage's post message is on screen; the next click advances the
        /// stage.
        /// </summary>
        private const int SubstagePost = -2;
        private const float TickPeriod = 1.687f;
        /// <summary>
        /// Starts equal to the period, and the check is strictly greater-than. The first tick
        /// therefore comes on the second update, after one time step has been added.
        /// </summary>
        private float mTickTime = TickPeriod;
        /// <summary>
        /// Stays at -1 until start runs; getCurrentStage returns null while it is negative.
        /// </summary>
        private int mStageIndex = -1;
        private int mSubstageIndex;
        private GuiMenuSystem mMenuSystem;
        private GuiDefinitions.Callback mMessageCallback;
        private GuiDefinitions.Callback mActionCallback;
        private GameObject mReferenceModule;
        private System.Collections.Generic.List<GameObject> mSelectionArrows = new System.Collections.Generic.List<GameObject>();
        private Tutorial mTutorial;
        private Vector3 mCameraPos;
        private Vector3 mCameraDirection;
        /// <summary>
        /// Set by a tick that finds the stage done, and acted on by the following tick.
        /// </summary>
        private bool mTriggerNextStage;

        /// <summary>
        /// Creates the stage list and switches the menu system into tutorial mode; update depends
        /// on both callbacks being set here.
        /// </summary>
        public void init(GuiMenuSystem menuSystem, GuiDefinitions.Callback messageCallback, GuiDefinitions.Callback actionCallback)
        {
            mMenuSystem = menuSystem;
            mMessageCallback = messageCallback;
            mActionCallback = actionCallback;
            mTutorial = new BasicTutorial();
            mMenuSystem.setTutorialMode(true);
        }

        public void update(float timeStep)
        {
            // Check for state advancement conditions, like waiting for the player to perform an action.
            TutorialStage stage = getCurrentStage();
            // Whenever any task changes state, the action text is rebuilt from the stage's task
            // message.
            if (stage != null)
            {
                if (stage.update())
                {
                    onWaitForAction(stage.getMessageTask());
                }
            }

            // Timer resets to zero after each tick and then accumulates timeStep. For example,
            // with 0.5 second steps the totals go 0.5, 1.0, 1.5, 2.0, so a tick happens on every
            // fourth update.
            if (mTickTime > TickPeriod)
            {
                tick();
                mTickTime = 0.0f;
            }

            mTickTime += timeStep;
        }

        /// <summary>
        /// Returns null before start and after the last stage. getTitle, getIcon, getMessage and
        /// onIncreaseSpeed dereference the result, so they rely on a stage being active.
        /// </summary>
        private TutorialStage getCurrentStage()
        {
            System.Collections.Generic.List<TutorialStage> stages = mTutorial.getStages();
            if (mStageIndex >= 0 && mStageIndex < stages.Count)
            {
                return stages[mStageIndex];
            }
            return null;
        }

        private void tick()
        {
            TutorialStage stage = getCurrentStage();

            // If the tutorial was activated from load, then it will be during another active game. Make sure not to start the 
            // tutorial until at least (anybody, but typically) one character spawns, otherwise it will be weird, e.g. build 
            // menu would appear without a world.
            if (mStageIndex == SubstageWaitingForAction && Character.getCount() > 0
                && !CameraManager.getInstance().isCinematic() && !CameraManager.getInstance().isTransitioning())
            {
                // mStageIndex is compared with -1, its initial value, so start can run only once:
                // afterwards the index is 0 or higher.
                start();
            }

            // Need to trigger the next state one update later, to allow final state updates actions to take place. E.g. when 
            // building a room, need for that room to appear built before moving on.
            if (mTriggerNextStage)
            {
                // Display post message telling how well done the player was, if any.
                string postMessage = stage.getMessagePost();
                if (postMessage != null)
                {
                    // The stage stays current while its post message is shown; onMessageClicked
                    // sees SubstagePost and calls nextStage.
                    mSubstageIndex = SubstagePost;
                    mMessageCallback(null);
                }
                else
                {
                    nextStage();
                }
                
                mTriggerNextStage = false;
            }
            else if (mSubstageIndex == SubstageWaitingForAction && stage.isDone())
            {
                // A stage is only checked for completion once its messages are exhausted, so a
                // task-free stage still shows every numbered message first.
                mTriggerNextStage = true;
            }

            // Redone on every tick so the highlights follow task progress and module construction.
            updateSignalingUi();
        }

        private void start()
        {
            // Begins at substage 0 because mSubstageIndex still has its default value.
            mStageIndex = 0;
            nextMessage();
        }

        /// <summary>
        /// Order matters. nextMessage reads the new stage, or completes the tutorial if the index
        /// has passed the end. Only then are selection, game speed and highlights reset.
        /// </summary>
        private void nextStage()
        {
            mStageIndex++;
            mSubstageIndex = 0;
            nextMessage();

            Selection.clear();

            // Unpause always on state transition, in case player forgot.
            TimeManager.getInstance().setNormalSpeed();
            mMenuSystem.clearTutorialHighlight();
        }

        private void nextSubstage()
        {
            mSubstageIndex++;
            nextMessage();
        }

        /// <summary>
        /// Shows the message for the current substage. For example, the camera stage shows key
        /// tutorial_camera_0, then tutorial_camera_1 after a click. When the next numbered key does
        /// not exist, the stage switches to waiting, sends its task list to the action callback and
        /// unpauses the game.
        /// </summary>
        public void nextMessage()
        {
            System.Collections.Generic.List<TutorialStage> stages = mTutorial.getStages();
            if (mStageIndex < stages.Count)
            {
                mMenuSystem.clearTutorialHighlight();

                TutorialStage stage = getCurrentStage();
                string message = stage.getMessage(mSubstageIndex);

                if (message != null)
                {
                    // The callback receives null; the text for the current substage is available
                    // through getTitle, getMessage and getIcon.
                    mMessageCallback(null);
                }
                else
                {
                    mSubstageIndex = SubstageWaitingForAction;

                    string taskMessage = stage.getMessageTask();
                    if (taskMessage != null)
                    {
                        // Stages with no tasks get null from getMessageTask, so the action
                        // callback is skipped for them.
                        onWaitForAction(taskMessage);
                    }
                    TimeManager.getInstance().unpause();
                }

                // Mark tutorial as played after first few stages, in case the player closed the game and needs to redo.
                if (mStageIndex >= 3)
                {
                    // Index 3 is the power stage. The played flag is set and the profile saved on
                    // every message shown from there on.
                    Profile profile = Profile.getInstance();
                    profile.setTutorialPlayed();
                    profile.save();
                }
            }
            else
            {
                // Reached when nextStage moves past the final stage.
                onTutorialCompleted();
            }
        }

        private void onTutorialCompleted()
        {
            // Leaves the game for the title state, records completion in the saved profile, then
            // asks for all achievements to be checked.
            GameManager.getInstance().setGameStateTitle();
            Profile profile = Profile.getInstance();
            profile.setTutorialCompleted();
            profile.save();
            ServerInterfaceManager.getInstance().checkAllAchievements();
        }

        /// <summary>
        /// Sends the task text to the GUI, then refreshes highlights so they match the new task
        /// states.
        /// </summary>
        private void onWaitForAction(string taskMessage)
        {
            mActionCallback(taskMessage);

            updateSignalingUi();
        }

        public void onSelectionUpdated()
        {
            updateSignalingUi();
        }

        /// <summary>
        /// Scans the current stage's build-module tasks for the given type. A match whose position
        /// is the zero default is passed over and the scan continues, so only tasks created with a
        /// preset position count. When nothing qualifies, both out values are set to zero and the
        /// method returns false.
        /// </summary>
        public bool isModuleTypePreset(ModuleType moduleType, out int size, out Vector3 position)
        {
            TutorialStage stage = getCurrentStage();
            if (stage != null)
            {
                // Search the tasks for one corresponding to the [module type, size]
                for (int i = 0; i < stage.getTasks().Count; ++i)
                {
                    TutorialTaskBuildModule task = stage.getTasks()[i] as TutorialTaskBuildModule;
                    if (task != null)
                    {
                        if (task.getModuleType() == moduleType)
                        {
                            size = task.getSize();
                            position = task.getPresetPosition();

                            if (position != default(Vector3))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            position = Vector3.zero;
            size = 0;
            return false;
        }

        public void onPlacingModuleStart(ModuleType moduleType)
        {
            int size = 0;
            Vector3 position;

            // Create a reference module so player has a better idea of where to place it.
            if (isModuleTypePreset(moduleType, out size, out position))
            {
                // The model is built at the task's size, so it matches the footprint the task asks
                // for.
                mReferenceModule = moduleType.createModel(size);
                mReferenceModule.name = "Reference module";
                // The model is offset by 0.05 on every axis through Vector3.one, so it does not
                // sit at exactly the preset point.
                mReferenceModule.transform.position = position + Vector3.one * 0.05f;
                mReferenceModule.setMaterialRecursive(ResourceList.getInstance().Materials.ComponentUnderConstruction);
            }
        }

        public void onPlacingModuleUpdate(bool validPosition)
        {
            // Hide reference when valid module placed on top of it.
            if (mReferenceModule != null)
            {
                // Hidden while the player's current placement is valid, and shown again whenever
                // it is not.
                mReferenceModule.SetActive(!validPosition);
            }
        }

        public void onPlacingModuleEnd()
        {
            // Does nothing when no reference model exists, so the call can end any placement.
            if (mReferenceModule != null)
            {
                GameObject.Destroy(mReferenceModule);
                mReferenceModule = null;
            }
        }

        /// <summary>
        /// Rebuilds all signals from scratch. It first clears every highlight and arrow. Then, only
        /// while the stage is waiting on tasks, it highlights the menu buttons for each unfinished
        /// task; build tasks that are already waiting get no highlight.
        /// </summary>
        private void updateSignalingUi()
        {
            mMenuSystem.clearTutorialHighlight();
            clearSelectionArrows();

            TutorialStage stage = getCurrentStage();
            if (stage != null && mSubstageIndex == SubstageWaitingForAction)
            {
                System.Collections.Generic.List<TutorialTask> tasks = stage.getTasks();
                if (tasks != null)
                {
                    for (int i = 0, count = tasks.Count; i < count; ++i)
                    {
                        // Highlight buttons for pending build tasks.
                        TutorialTaskBuildModule buildTaskModule = tasks[i] as TutorialTaskBuildModule;
                        if (buildTaskModule != null)
                        {
                            if (!buildTaskModule.isWaiting() && !buildTaskModule.isDone())
                            {
                                mMenuSystem.highlightModuleType(buildTaskModule.getModuleType());
                            }
                        }
                        TutorialTaskBuildComponent buildTaskComponent = tasks[i] as TutorialTaskBuildComponent;
                        if (buildTaskComponent != null)
                        {
                            if (!buildTaskComponent.isWaiting() && !buildTaskComponent.isDone())
                            {
                                // The component button is only highlighted while the action menu
                                // is enabled. The arrow over the target module is added either
                                // way.
                                if (Selection.isActionMenuEnabled())
                                {
                                    mMenuSystem.highlightComponentType(buildTaskComponent.getComponentType());
                                }
                                addSelectionArrow(buildTaskComponent.getModuleType());
                            }
                        }

                        // If task pending, highlight the recycle button to help the player
                        TutorialTaskRecycleColonyShip recycleTask = tasks[i] as TutorialTaskRecycleColonyShip;
                        if (recycleTask != null && !recycleTask.isDone())
                        {
                            // Passes the first colony ship found so its recycle control is the one
                            // highlighted.
                            mMenuSystem.highlightRecycleColonyShip(Ship.getFirstOfType<ColonyShip>());
                        }

                        // If task pending, highlight the render tops button to help the player
                        TutorialTaskHideTops hideTops = tasks[i] as TutorialTaskHideTops;
                        if (hideTops != null && !hideTops.isDone())
                        {
                            mMenuSystem.highlightRenderTops();
                        }
                    }
                }

                // Highlight fastforward button if waiting for build, to help player see the construction.
                if (stage.anyTasksWaiting() && TimeManager.getInstance().getTimeScale() <= 2.0f)
                {
                    // The 2.0 limit matches onIncreaseSpeed, which clears highlights once the time
                    // scale goes above it.
                    mMenuSystem.highlightFaster();
                }
            }
        }

        public void onMessageClicked(object parameters)
        {
            // A click during the post message advances the stage. Otherwise it moves to the next
            // numbered message, which switches to waiting when no such message exists.
            if (mSubstageIndex == SubstagePost)
            {
                nextStage();
            }
            else
            {
                nextSubstage();
            }
        }

        public string getTitle()
        {
            if (mSubstageIndex == SubstagePost)
            {
                // During the post message the title is a fixed string rather than the stage's own
                // title key.
                return StringList.get("tutorial_well_done");
            }

            return getCurrentStage().getMessageTitle();
        }

        public Texture2D getIcon()
        {
            return getCurrentStage().getIcon();
        }

        public string getMessage()
        {
            if (mSubstageIndex == SubstagePost)
            {
                return getCurrentStage().getMessagePost();
            }

            return getCurrentStage().getMessage(mSubstageIndex);
        }

        /// <summary>
        /// Rebuilds the action text, and clears highlights once the time scale exceeds 2.0, the
        /// same limit below which updateSignalingUi highlights the faster button.
        /// </summary>
        public void onIncreaseSpeed()
        {
            // Backup if player figured out on how to use it before tutorial shows it
            if (mSubstageIndex == SubstageWaitingForAction)
            {
                mActionCallback(getCurrentStage().getMessageTask());
                if (TimeManager.getInstance().getTimeScale() > 2.0f)
                {
                    mMenuSystem.clearTutorialHighlight();
                }
            }
        }

        public Vector3 getLandingLocation()
        {
            return BasicTutorial.LandingLocation;
        }

        /// <summary>
        /// Adds at most one arrow for a run of consecutive tasks on the same module, because only
        /// the last arrow's parent is compared. For example, in the food stage the tomato and onion
        /// pads share one bio dome arrow, and the meal maker adds a canteen arrow. No arrow is
        /// added for a module that is selected, not built, or without built links.
        /// </summary>
        private void addSelectionArrow(ModuleType moduleType)
        {
            Module module = Module.findOfType(moduleType);
            if (module != null && !module.isSelected() && module.isBuilt() && module.anyBuiltLinks())
            {
                // All parent from the same module
                GameObject parent = module.getGameObject();
                if (mSelectionArrows.Count == 0 || mSelectionArrows[mSelectionArrows.Count - 1].transform.parent != parent.transform)
                {
                    // The arrow sits 1.75 units above the module's height, in the module's local
                    // space.
                    Vector3 localOffset = Vector3.up * (module.getHeight() + 1.75f);
                    GameObject selectionArrow = SpriteManager.add(ResourceList.getInstance().TextureSelectionArrow, 4.0f, 0.0f, Color.white, parent);
                    selectionArrow.transform.localPosition = localOffset;
                    
                    mSelectionArrows.Add(selectionArrow);
                }
            }
        }

        private void clearSelectionArrows()
        {
            // Every sprite is removed through SpriteManager before the list is emptied.
            for (int i = 0; i < mSelectionArrows.Count; ++i)
            {
                SpriteManager.remove(mSelectionArrows[i]);
            }
            mSelectionArrows.Clear();
        }
    }
}

/*
 * Models a tutorial stage and the tasks the player must finish in it. A stage builds all its
 * string keys from its name, highlights type names inside the text, and combines task statuses
 * into one action message. TutorialStage.update polls each unfinished task in list order and tells
 * it whether all earlier tasks are done or waiting. This keeps the connect and
 * wait-for-construction tasks from completing ahead of earlier ones. Each TutorialTask subclass
 * polls game state, sets mDone or mWaiting, and returns true on a change so the manager refreshes
 * the text. A stage is done when all of its tasks are done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    public class TutorialStage
    {
        public const int FlagRequiresCameraMovement = 1 << 0;
        public const int FlagRequiresCameraRotation = 1 << 1;
        public const int FlagRequiresConnection = 1 << 2;
        public const int FlagRequiresRecycleColonyShip = 1 << 3;

        private Texture2D mIcon;
        /// <summary>
        /// Prefix for the keys tutorial_&lt;name&gt;_&lt;i&gt;, tutorial_&lt;name&gt;_title and
        /// tutorial_&lt;name&gt;_post.
        /// </summary>
        private string mName;
        private string mMessage;
        private List<TutorialTask> mTasks = new List<TutorialTask>();

        public TutorialStage(string name, Texture2D icon = null)
        {
            mName = name;
            mIcon = icon;
        }

        // Check if a given ordered message part exist and return it.
        public string getMessage(int i)
        {
            // The caller numbers messages from 0. A missing key returns null, which
            // TutorialManager treats as the end of the stage's messages.
            string key = "tutorial_" + mName + "_" + i;
            if (StringList.exists(key))
            {
                return processMessage(StringList.get(key));
            }
           
            return null;
        }

        // Take care of highlighting types within messages
        private string processMessage(string message)
        {
            // The word list is split once from the incoming text and reused for every name, even
            // after earlier highlights have changed message. Every module, component, resource and
            // specialization name is tried; the colony ship and render tops strings are tried only
            // when they appear in the text.
            string[] separators = message.Split(Util.Separators);

            int count = TypeList<ModuleType, ModuleTypeList>.getCount();
            for (int i = 0; i < count; ++i)
            {
                string name = TypeList<ModuleType, ModuleTypeList>.get()[i].getName();
                Util.smartHighlight(ref message, separators, name);
            }

            count = TypeList<ComponentType, ComponentTypeList>.getCount();
            for (int i = 0; i < count; ++i)
            {
                string name = TypeList<ComponentType, ComponentTypeList>.get()[i].getName();
                Util.smartHighlight(ref message, separators, name);
            }

            count = TypeList<ResourceType, ResourceTypeList>.getCount();
            for (int i = 0; i < count; ++i)
            {
                string name = TypeList<ResourceType, ResourceTypeList>.get()[i].getName();
                Util.smartHighlight(ref message, separators, name);
            }

            count = TypeList<Specialization, SpecializationList>.getCount();
            for (int i = 0; i < count; ++i)
            {
                // Specialization names are looked up in their Unknown gender form.
                string name = TypeList<Specialization, SpecializationList>.get()[i].getName(Human.Gender.Unknown);
                Util.smartHighlight(ref message, separators, name);
            }
            
            {
                string name = StringList.get("colony_ship");
                if (message.Contains(name))
                {
                    Util.smartHighlight(ref message, separators, name);
                }
            }

            {
                string name = StringList.get("tooltip_render_tops");
                if (message.Contains(name))
                {
                    Util.smartHighlight(ref message, separators, name);
                }
            }

            return message;
        }

        public string getMessageTitle()
        {
            return StringList.get("tutorial_" + mName + "_title");
        }

        /// <summary>
        /// Three outcomes. While anyTasksWaiting is false, it returns a status list of every task.
        /// While it is true and the time scale is 1.0 or lower, it returns a prompt to speed up; at
        /// higher speeds, a waiting-for-construction note. A stage without tasks returns null.
        /// </summary>
        public string getMessageTask()
        {
            if (!anyTasksWaiting())
            {
                int count = mTasks.Count;
                if (count > 0)
                {
                    // For example, with two tasks and the first one done, the result reads "1.
                    // <task> - done" and "2. <task> - pending" on separate lines, each status word
                    // coloured. A single task gets no number.
                    string combined = string.Empty;
                    for (int i = 0; i < count; ++i)
                    {
                        if (count > 1)
                        {
                            combined += (i + 1) + ". ";
                        }
                        combined += mTasks[i].getString();
                        if (mTasks[i].isDone())
                        {
                            string done = StringList.get("tutorial_done");
                            combined += " - " + done;
                            // highlightText runs over the whole text built so far, with the status
                            // word just appended.
                            combined = Util.highlightText(combined, done);
                        }
                        else if (mTasks[i].isWaiting())
                        {
                            string waiting = StringList.get("tutorial_waiting");
                            combined += " - " + waiting;
                            combined = Util.highlightText(combined, waiting, GuiStyles.UiColorLowHex);
                        }
                        else
                        {
                            string pending = StringList.get("tutorial_pending");
                            combined += " - " + pending;
                            combined = Util.highlightText(combined, pending, GuiStyles.UiColorVeryLowHex);
                        }

                        if (i < count - 1)
                        {
                            combined += "\n";
                        }
                    }

                    // Task strings can contain type names, so the combined list goes through the
                    // same highlighting as the messages.
                    return processMessage(combined);
                }
            }
            else if (TimeManager.getInstance().getTimeScale() <= 1.0f)
            {
                return StringList.get("tutorial_increase_speed");
            }
            else
            {
                return StringList.get("tutorial_waiting_for_construction");
            }
            return null;
        }

        /// <summary>
        /// True only when at least one task is waiting and every other task is done; despite its
        /// name, allPreviousDone covers the whole list. For example, [build done, connect done,
        /// wait waiting] gives true, but if the connect task were still pending the result is
        /// false. An empty list gives false.
        /// </summary>
        public bool anyTasksWaiting()
        {
            bool anyWaiting = false;
            bool allPreviousDone = true;

            if (mTasks.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < mTasks.Count; ++i)
            {
                if (mTasks[i].isWaiting())
                {
                    anyWaiting = true;
                }
                else if (!mTasks[i].isDone())
                {
                    allPreviousDone = false;
                }
            }

            return anyWaiting && allPreviousDone;
        }

        public string getMessagePost()
        {
            // The post message is optional; a null result makes TutorialManager advance without
            // showing a post message.
            string key = "tutorial_" + mName + "_post";
            if (StringList.exists(key))
            {
                return processMessage(StringList.get(key));
            }

            return null;
        }

        public bool isDone()
        {
            // An empty task list counts as done.
            int count = mTasks.Count;
            for (int i = 0; i < count; ++i)
            {
                if (!mTasks[i].isDone())
                {
                    return false;
                }
            }

            return true;
        }

        // Update tasks, return true if state changed.
        public bool update()
        {
            // Tasks already done are skipped, so each task stops being polled once it completes.
            bool changed = false;
            bool allPreviousDone = true;
            int count = mTasks.Count;
            for (int i = 0; i < count; ++i)
            {
                TutorialTask task = mTasks[i];
                if (!task.isDone() && task.update(allPreviousDone))
                {
                    changed = true;
                }

                // If task is in waiting state, next tasks should not change state even when done.
                if (!task.isDone() && !task.isWaiting())
                {
                    // A done or waiting task leaves the flag true for later tasks; only a task
                    // that is neither turns it false for the rest of the pass.
                    allPreviousDone = false;
                }
            }
            return changed;
        }

        public Texture2D getIcon()
        {
            return mIcon;
        }

        public void addTask(TutorialTask tutorialTask)
        {
            mTasks.Add(tutorialTask);
        }

        public List<TutorialTask> getTasks()
        {
            return mTasks;
        }
    }

    /// <summary>
    /// Base task. Subclasses set mDone, and where used mWaiting, from update and report each change
    /// by returning true.
    /// </summary>
    public abstract class TutorialTask
    {
        protected bool mWaiting;    // Task is in process of being completed.
        protected bool mDone;       // Task was already completed.

        public bool isDone() { return mDone; }
        public bool isWaiting() { return mWaiting; }
        public abstract string getString();

        /// <summary>
        /// allPreviousDone is true when every earlier task in the stage is done or waiting. This
        /// default ignores it and reports no change.
        /// </summary>
        public virtual bool update(bool allPreviousDone)
        {
            return false;
        }
    }

    public class TutorialTaskBuildModule : TutorialTask
    {
        private bool mBuilt;
        private int mSize;
        private ModuleType mModuleType;
        private Vector3 mPresetPosition;

        /// <summary>
        /// Passing -1 as size selects the type's minimum size.
        /// </summary>
        public TutorialTaskBuildModule(ModuleType moduleType, int size, Vector3 presetPosition)
        {
            mModuleType = moduleType;
            if (size == -1)
            {
                size = moduleType.getMinSize();
            }
            mSize = size;
            mPresetPosition = presetPosition;
        }

        /// <summary>
        /// The zero default position means no preset, which isModuleTypePreset treats as having no
        /// reference location.
        /// </summary>
        public TutorialTaskBuildModule(ModuleType moduleType, Vector3 presetPosition = new Vector3())
        {
            mModuleType = moduleType;
            mSize = moduleType.getMinSize();
            mPresetPosition = presetPosition;
        }

        public override bool update(bool allPreviousDone)
        {
            // Done as soon as a module of this type and size is placed. That check comes before
            // the built check, so each call reports at most one change.
            if (!mDone && Module.isModuleTypePlaced(mModuleType, mSize))
            {
                mDone = true;
                return true;
            }

            if (!mBuilt && Module.isModuleTypeBuilt(mModuleType, mSize))
            {
                mBuilt = true;
                return true;
            }

            return false;
        }

        public override string getString()
        {
            // At the minimum size the text leaves the size out. Otherwise it adds the lowercased
            // size_<n> string, for example size_1.
            if (mSize == mModuleType.getMinSize())
            {
                return StringList.get("tutorial_task_build_module", mModuleType.getName());
            }
            else
            {
                return StringList.get("tutorial_task_build_module_size", mModuleType.getName(), StringList.get("size_" + mSize).ToLower());
            }
        }

        public ModuleType getModuleType() { return mModuleType; }
        public Vector3 getPresetPosition() { return mPresetPosition; }
        public int getSize() { return mSize; }
    }

    public class TutorialTaskBuildComponent : TutorialTask
    {
        private bool mBuilt;
        private ComponentType mComponentType;
        private ModuleType mModuleType;

        public TutorialTaskBuildComponent(ComponentType componentType, ModuleType moduleType)
        {
            mComponentType = componentType;
            mModuleType = moduleType;
        }

        /// <summary>
        /// Done once a component of this type is placed anywhere. The module type is only used by
        /// TutorialManager for highlights and arrows.
        /// </summary>
        public override bool update(bool allPreviousDone)
        {
            if (!mDone && ConstructionComponent.isComponentTypePlaced(mComponentType))
            {
                mDone = true;
                return true;
            }

            if (!mBuilt && ConstructionComponent.isComponentTypeBuilt(mComponentType))
            {
                mBuilt = true;
                return true;
            }

            return false;
        }

        public override string getString()
        {
            return StringList.get("tutorial_task_build_component", mComponentType.getName());
        }

        public ComponentType getComponentType() { return mComponentType; }
        public ModuleType getModuleType() { return mModuleType; }
    }

    public class TutorialTaskConnectStructures : TutorialTask
    {
        private bool mBuilt;
        private ModuleType mModuleType1;
        private ModuleType mModuleType2;

        /// <summary>
        /// When moduleType1 is given, getString also reads moduleType2's name, so the two are
        /// expected together.
        /// </summary>
        public TutorialTaskConnectStructures(ModuleType moduleType1 = null, ModuleType moduleType2 = null)
        {
            mModuleType1 = moduleType1;
            mModuleType2 = moduleType2;
        }

        public override string getString()
        {
            if (mModuleType1 != null)
            {
                return StringList.get("tutorial_task_connect_structures", mModuleType1.getName(), mModuleType2.getName());
            }
            else
            {
                return StringList.get("tutorial_task_connect_all_structures");
            }
        }

        public override bool update(bool allPreviousDone)
        {
            // Completion ignores the stored module types: the task is done when the whole grid
            // reports connected, and only once all earlier tasks are done or waiting.
            if (!mDone && allPreviousDone && Grid.isGridConnected())
            {
                mDone = true;
                return true;
            }

            if (!mBuilt && allPreviousDone && Grid.isGridConnected(true))
            {
                mBuilt = true;
                return true;
            }

            return false;
        }

        public ModuleType getModuleType1() { return mModuleType1; }
        public ModuleType getModuleType2() { return mModuleType2; }
    }

    public class TutorialTaskHideTops : TutorialTask
    {
        public TutorialTaskHideTops()
        {
        }

        public override bool update(bool allPreviousDone)
        {
            // Looks only at an operational oxygen generator and ignores allPreviousDone, so it can
            // complete regardless of task order.
            Module module = Module.findOperational(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeOxygenGenerator>());
            if (module != null && !module.isTopOn())
            {
                mDone = true;
                return true;
            }
            return false;
        }

        public override string getString()
        {
            return StringList.get("tutorial_task_hide_tops");
        }
    }

    public class TutorialTaskPanCamera : TutorialTask
    {
        /// <summary>
        /// Zero marks that no starting position has been captured yet.
        /// </summary>
        private Vector3 mCameraPosition = Vector3.zero;

        public TutorialTaskPanCamera()
        {
        }

        public override bool update(bool allPreviousDone)
        {
            // The first call records the camera position; later calls mark the task done once the
            // camera is more than 1 unit from it. If the recorded position is exactly the origin,
            // it is captured again on the next call.
            if (mCameraPosition == Vector3.zero)
            {
                mCameraPosition = CameraManager.getInstance().getPosition();
            }
            else if ((mCameraPosition - CameraManager.getInstance().getPosition()).magnitude > 1.0f)
            {
                mDone = true;
                return true;
            }
            return false;
        }

        public override string getString()
        {
            return StringList.get("tutorial_task_pan_camera");
        }
    }

    public class TutorialTaskRotateCamera : TutorialTask
    {
        private Vector3 mCameraDirection = Vector3.zero;

        public TutorialTaskRotateCamera()
        {
        }

        public override bool update(bool allPreviousDone)
        {
            // Same pattern as panning, using the view direction; the task is done after a turn of
            // more than 5 degrees.
            if (mCameraDirection == Vector3.zero)
            {
                mCameraDirection = CameraManager.getInstance().getDirection();
            }
            else if (Math.Abs(Vector3.Angle(mCameraDirection, CameraManager.getInstance().getDirection())) > 5.0f)
            {
                mDone = true;
                return true;
            }
            return false;
        }

        public override string getString()
        {
            return StringList.get("tutorial_task_rotate_camera");
        }
    }

    public class TutorialTaskRecycleColonyShip : TutorialTask
    {
        public TutorialTaskRecycleColonyShip()
        {
        }

        public override string getString()
        {
            return StringList.get("tutorial_task_recycle_colony_ship");
        }

        public override bool update(bool allPreviousDone)
        {
            // Done once no colony ship exists, however it was removed.
            if (Ship.getCountOfType<ColonyShip>() == 0)
            {
                mDone = true;
                return true;
            }
            return false;
        }
    }

    public class TutorialTaskWaitForConstruction : TutorialTask
    {
        public TutorialTaskWaitForConstruction()
        {
        }

        public override string getString()
        {
            return StringList.get("tutorial_task_wait_for_construction");
        }

        public override bool update(bool allPreviousDone)
        {
            // On the first call with earlier tasks settled and construction unfinished, the task
            // becomes waiting. That makes anyTasksWaiting true and switches the stage text to the
            // speed prompt. It is done once every module and component is built, and mWaiting
            // stays set after that.
            if (!mDone && allPreviousDone && Construction.allBuilt() && ConstructionComponent.allBuilt())
            {
                mDone = true;
                return true;
            }

            if (!mWaiting && allPreviousDone)
            {
                mWaiting = true;
                return true;
            }

            return false;
        }
    }
}

/*
 * Draws an immediate-mode debug panel of toggles and a time-of-day slider, and exposes those
 * toggles to the rest of the game through plain getters. Each onGui call rebuilds the panel from a
 * layout cursor that the add* helpers advance one row at a time, so controls appear in the order
 * they are called. Changing either navigation-graph toggle calls refreshRendering, which hands off
 * to renderGraph or clearAllCells. renderGraph draws only the cells around the camera through
 * DebugRenderer and records their group names in mPreviousGraphGroups, so later calls add and
 * remove cells incrementally. renderPath and logAi are separate entry points for path drawing and
 * filtered AI logging.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 414

namespace Planetbase
{
    public class DebugManager : Singleton<DebugManager>
    {
        /// <summary>
        /// Row height and vertical step of the panel layout; every add* helper moves the cursor
        /// down by this amount before it draws.
        /// </summary>
        private const float Spacing = 20f;
        private const float PositionX = 20f;
        private const float PositionY = 100f;
        private const float Width = 240;

        /// <summary>
        /// Palette indexed by a node's colour index when graph colours are shown; any index outside
        /// it falls back to red.
        /// </summary>
        private static readonly Color[] GraphColors = { Color.green, Color.yellow, Color.cyan, Color.magenta };

        /// <summary>
        /// Drawn every frame at a fixed spot while the panel is enabled; nothing in this class
        /// assigns it.
        /// </summary>
        string mInfoString = string.Empty;
        /// <summary>
        /// Layout cursor, reset at the start of each onGui and advanced by the add* helpers.
        /// </summary>
        Vector2 mPosition;
        /// <summary>
        /// Gates the whole panel; while false, onGui draws nothing.
        /// </summary>
        bool mEnabled = false;

        bool mRenderInteriorNavGraph = false;
        bool mRenderExteriorNavGraph = false;
        bool mRenderNavPath = false;
        bool mRenderAStar = false;

        bool mDebugAiMessages = false;
        bool mDebugAiSelectionOnly = false;
        bool mDebugCamera = false;
        bool mHideAllTops = false;
        bool mExtraDescriptionInfo = false;
        bool mInexpensiveBuildings = false;
        bool mHideConnections = false;
        bool mDebugGround = false;
        bool mShowAchievements = false;
        bool m100PercentInterceptionChance = false;
        bool mRenderGraphColors = false;
        bool mRenderAirlockDistances = false;

        Vector3 mLastCameraPos = new Vector3();
        /// <summary>
        /// Group names of the cells drawn by the last renderGraph call, used to skip cells that are
        /// still in view and to clear those that have left it.
        /// </summary>
        List<string> mPreviousGraphGroups = new List<string>();

        GameObject mGroundBox;

        public DebugManager()
        {
        }

        public void onGui()
        {
            if (mEnabled)
            {
                // Resetting here makes the layout identical every frame; because each helper steps
                // before drawing, the first toggle lands at y = 120, not 100.
                mPosition = new Vector2(PositionX, PositionY);

                GUI.Box(new Rect(10f, PositionY, 260f, 450f), "Debug");

                // The two graph toggles go to locals rather than straight into the fields so the
                // comparison further down can tell whether either changed this frame.
                bool renderInterior = addToggle(mRenderInteriorNavGraph, "Interior Nav Graph");
                bool renderExterior = addToggle(mRenderExteriorNavGraph, "Exterior Nav Graph");
                mRenderGraphColors = addToggle(mRenderGraphColors, "Render Graph Colors");
                mRenderAirlockDistances = addToggle(mRenderAirlockDistances, "Render Airlock Distances");
                mRenderNavPath = addToggle(mRenderNavPath, "Nav Path");
                mRenderAStar = addToggle(mRenderAStar, "A*");
                addSpacing();

                mDebugAiMessages = addToggle(mDebugAiMessages, "Debug AI Messages");
                mDebugAiSelectionOnly = addToggle(mDebugAiSelectionOnly, "Debug AI Selection Only");
                addSpacing();

                addLabel("Time of day");
                float timeOfDay = EnvironmentManager.getInstance().getTimeOfDay();
                // The slider runs from 0 to 0.99, so 1.0 can't be chosen; the environment is
                // written only when the value actually moved, not on every frame.
                float newTimeOfDay = addSlider(timeOfDay);
                if (newTimeOfDay != timeOfDay)
                {
                    EnvironmentManager.getInstance().setTimeOfDay(newTimeOfDay);
                }

                addSpacing();

                mInexpensiveBuildings = addToggle(mInexpensiveBuildings, "Inexpensive Buildings");
                mExtraDescriptionInfo = addToggle(mExtraDescriptionInfo, "Extra Description Info");
                mDebugCamera = addToggle(mDebugCamera, "Debug Camera");
                mHideAllTops = addToggle(mHideAllTops, "Show tops affects all buildings");
                mHideConnections = addToggle(mHideConnections, "Hide Connections");
                mDebugGround = addToggle(mDebugGround, "Debug Ground");
                mShowAchievements = addToggle(mShowAchievements, "Show Achievements");
                m100PercentInterceptionChance = addToggle(m100PercentInterceptionChance, "100% meteor interception chance");

                // Only a change to the graph toggles rebuilds the drawing; the colour-mode toggles
                // take effect the next time renderGraph runs.
                if (renderInterior != mRenderInteriorNavGraph || renderExterior != mRenderExteriorNavGraph)
                {
                    mRenderInteriorNavGraph = renderInterior;
                    mRenderExteriorNavGraph = renderExterior;
                    refreshRendering();
                }

                if (mDebugCamera)
                {
                    GUI.Box(new Rect(PositionX, 600, 200, 20), "Camera Pos:" + CameraManager.getInstance().getPosition());
                }

                if (mShowAchievements)
                {
                    GUI.Box(new Rect(400f, 50, 600, 700), Singleton<ServerInterfaceManager>.getInstance().getInterfaceName());

                    // Completed entries are recoloured, so the previous GUI colour is saved here
                    // and restored after the loop to leave later controls unaffected.
                    Color previousColor = GUI.color;
                    for (int i = 0; i < AchievementList.getCount(); ++i)
                    {
                        Achievement achievement = AchievementList.get()[i];
                        bool isCompleted = Singleton<ServerInterfaceManager>.getInstance().isAchievementCompleted(achievement);

                        GUI.color = isCompleted ? Color.cyan : Color.white;

                        // Builds "TypeName, scope: X", stripping the enum's type name text from
                        // the scope's ToString.
                        string achievementText = achievement.GetType().Name + ", scope: " +
                                                 achievement.getScope().ToString().Replace("AchievementScope", string.Empty);

                        if (isCompleted)
                        {
                            achievementText += " (completed) ";
                        }

                        // Rows step 18 pixels down from y = 100, so the third entry (i = 2) sits
                        // at y = 136.
                        GUI.Label(new Rect(420, PositionY + i * 18f, 600, 25), (i + 1) + ": " + achievementText);
                    }

                    GUI.color = previousColor;
                }

                GUI.Label(new Rect(300, 200, 500, 300), mInfoString, Singleton<GuiStyles>.getInstance().getLabelStyle(FontSize.Normal));
            }
        }

        /// <summary>
        /// Advances the cursor one row and draws a toggle there, returning the new state; callers
        /// must store the result back for a click to stick.
        /// </summary>
        bool addToggle(bool state, string text)
        {
            mPosition.y += Spacing;
            return GUI.Toggle(new Rect(mPosition.x, mPosition.y, Width, Spacing), state, text);
        }

        void addLabel(string text)
        {
            mPosition.y += Spacing;
            GUI.Label(new Rect(mPosition.x, mPosition.y, Width, Spacing), text);
        }

        bool addButton(string text)
        {
            mPosition.y += Spacing;
            return GUI.Button(new Rect(mPosition.x, mPosition.y, 120f, Spacing), text);
        }

        /// <summary>
        /// Shows the current value with two decimals to the right of a 204-pixel slider on the same
        /// row and returns the slider's value.
        /// </summary>
        float addSlider(float value)
        {
            mPosition.y += Spacing;
            GUI.Label(new Rect(mPosition.x + 216f, mPosition.y, 36f, Spacing), value.ToString("n2"));
            return GUI.HorizontalSlider(new Rect(mPosition.x, mPosition.y, 204f, Spacing), value, 0f, 0.99f);
        }

        string addTextArea(string text)
        {
            mPosition.y += Spacing;
            return GUI.TextArea(new Rect(mPosition.x, mPosition.y, Width, Spacing), text);
        }

        void addSpacing()
        {
            mPosition.y += Spacing;
        }

        public void update(float timeStep, int frameIndex)
        {
        }

        /// <summary>
        /// Interior takes precedence when both toggles are on; only when neither is on are the
        /// drawn cells cleared.
        /// </summary>
        void refreshRendering()
        {
            // Clear all the nodes
            DebugRenderer.clearGroup("AStar");

            // Render the nav graph
            if (mRenderInteriorNavGraph)
            {
                renderGraph(NavigationGraph.getInterior());
            }
            else if (mRenderExteriorNavGraph)
            {
                renderGraph(NavigationGraph.getExterior());
            }
            else
            {
                clearAllCells(NavigationGraph.getExterior());
            }
        }

        /// <summary>
        /// Draws the nodes and links of the 3×3 block of cells around the camera's cell, one
        /// DebugRenderer group per cell.
        /// </summary>
        public void renderGraph(NavigationGraph graph)
        {
            Vector3 offset = new Vector3(0f, 0.5f, 0f);
            List<string> nextGraphGroups = new List<string>();
            mLastCameraPos = Camera.main.transform.position;

            // Get the indices of the cells to render
            Vector2i cellIndices = graph.getCellIndices(mLastCameraPos);
            // Clamping to 0–15 shrinks the block at the edges: with the camera in cell (0, 5) the
            // loops cover i = 0..1 and j = 4..6, six cells.
            Vector2i iMin = cellIndices - new Vector2i(1, 1);
            Vector2i iMax = cellIndices + new Vector2i(1, 1);
            iMin.x = Mathf.Clamp(iMin.x, 0, 15);
            iMin.y = Mathf.Clamp(iMin.y, 0, 15);
            iMax.x = Mathf.Clamp(iMax.x, 0, 15);
            iMax.y = Mathf.Clamp(iMax.y, 0, 15);

            // Generate the new rendering
            for (int i = iMin.x; i <= iMax.x; ++i)
            {
                for (int j = iMin.y; j <= iMax.y; ++j)
                {
                    // Prepare for rendering the cell
                    string group = getCellGroup(i, j);
                    nextGraphGroups.Add(group);

                    // The cell is already being rendered, leave it
                    if (mPreviousGraphGroups.Contains(group))
                    {
                        // Taking a still-visible cell out of the previous list leaves only cells
                        // that fell out of view for the clearing loop below; its existing cubes
                        // are kept, so colour changes show only on newly drawn cells.
                        mPreviousGraphGroups.Remove(group);
                        continue;
                    }

                    // The cell was not being renderd, render it
                    List<NavigationNode> nodes = graph.getCell(i, j).getNodes();
                    // Alternating white and gray by cell parity makes the borders between
                    // neighbouring cells visible.
                    Color defaultColor = (i + j) % 2 == 0 ? Color.white : Color.gray;

                    foreach (NavigationNode node in nodes)
                    {
                        int blockerCount = node.getBlockerCount();
                        Color color = defaultColor;

                        // Colour modes are exclusive and tried in this order: A* state, graph
                        // colour index, airlock distance, then the default activity markings.
                        if (mRenderAStar)
                        {
                            color = Color.red;

                            // Open and closed are asked against the last A* run's execution id;
                            // nodes that are neither in that run stay red.
                            if (node.isOpen(NavigationGraph.getAStar().getExecutionId()))
                            {
                                color = Color.green;
                            }
                            else if (node.isClosed(NavigationGraph.getAStar().getExecutionId()))
                            {
                                color = Color.yellow;
                            }
                        }
                        else if (mRenderGraphColors)
                        {
                            color = Color.red;

                            int colorIndex = node.getColorIndex();
                            if (colorIndex >= 0 && colorIndex < GraphColors.Length)
                            {
                                color = GraphColors[colorIndex];
                            }
                        }
                        else if (mRenderAirlockDistances)
                        {
                            color = Color.red;

                            List<AirlockDistance> airlockDistances = node.getAirlockDistances();
                            if (airlockDistances != null && airlockDistances.Count > 0)
                            {
                                // Unity scales every channel including alpha, so a distance of 25
                                // gives green and alpha of 0.5, and distances of 50 or more reach
                                // or pass full green.
                                color = Color.green * airlockDistances[0].getDistance() * 0.02f;
                            }
                        }
                        else
                        {
                            // Default markings combine: inactive nodes turn red, nodes with more
                            // than one blocker are halved in brightness, and tagged nodes lose 0.5
                            // of blue, so an inactive tagged node stays red.
                            if (!node.isActive())
                            {
                                color = Color.red;
                            }
                            if (blockerCount > 1)
                            {
                                color *= 0.5f;
                            }
                            if (node.getTag() != null)
                            {
                                color.b -= 0.5f;
                            }
                        }

                        DebugRenderer.addCube(group, node.getPosition() + offset, color, 0.5f);

                        // Render links
                        foreach (NavigationNode link in node.getLinks())
                        {
                            // Each link is a thin black line from this node to the linked node,
                            // added to this cell's group even when the linked node lies in another
                            // cell.
                            DebugRenderer.addLine(group, node.getPosition() + offset, link.getPosition() + offset, Color.black, 0.1f);
                        }
                    }
                }
            }

            // Clear all remaining groups
            for (int i = 0; i < mPreviousGraphGroups.Count; ++i)
            {
                // Anything left in the previous list was drawn before but is outside the current
                // block, so its group is destroyed.
                string group = mPreviousGraphGroups[i];
                DebugRenderer.clearGroup(group);
            }

            // Setup the new set of rendered groups
            mPreviousGraphGroups = nextGraphGroups;
        }

        void clearAllCells(NavigationGraph graph)
        {
            // Clears groups for indices 0 through 16 in both directions, which covers every cell
            // renderGraph can produce, then forgets the drawn set so the next renderGraph draws
            // every cell afresh.
            for (int i = 0; i <= 16; ++i)
            {
                for (int j = 0; j <= 16; ++j)
                {
                    string group = getCellGroup(i, j);
                    DebugRenderer.clearGroup(group);
                }
            }

            mPreviousGraphGroups.Clear();
        }

        string getCellGroup(int i, int j)
        {
            // Multiplication happens before string concatenation, so cell (3, 7) becomes
            // "NavGraph3007" and cell (0, 5) becomes "NavGraph05".
            return "NavGraph" + i * 100 + j;
        }

        /// <summary>
        /// Redraws the "NavPath" group as a chain: a yellow cube at the character, a blue cube per
        /// path node with a line back to the previous point, then a yellow line and cube to the
        /// target if there is one. A null path leaves only the start cube and, with a target, a
        /// direct line to it.
        /// </summary>
        public void renderPath(Character character, NavigationPath path)
        {
            DebugRenderer.clearGroup("NavPath");

            // Render initial position
            Vector3 offset = new Vector3(0f, 0.5f, 0f);
            DebugRenderer.addCube("NavPath", character.getPosition() + offset, Color.yellow, 0.5f);

            // Kept without the offset so each line adds the offset once at both ends.
            Vector3 prevPosition = character.getPosition();

            if (path != null)
            {
                // Render nodes
                foreach (NavigationNode node in path.getNodes())
                {
                    DebugRenderer.addCube("NavPath", node.getPosition() + offset, Color.blue, 0.5f);
                    DebugRenderer.addLine("NavPath", node.getPosition() + offset, prevPosition + offset, Color.blue, 0.2f);
                    prevPosition = node.getPosition();
                }
            }

            // Render final position
            if (character.getTarget() != null)
            {
                DebugRenderer.addLine("NavPath", prevPosition + offset, character.getTargetPosition() + offset, Color.yellow, 0.2f);
                DebugRenderer.addCube("NavPath", character.getTargetPosition() + offset, Color.yellow, 0.5f);
            }
        }

        public void toggle()
        {
        }

        /// <summary>
        /// Logs only while AI messages are on, and then either for every character or, with
        /// selection-only on, just for the selected one.
        /// </summary>
        public void logAi(Character character, string message)
        {
            if (mDebugAiMessages)
            {
                // If show all characters or the current is selected
                if (character.isSelected() || !mDebugAiSelectionOnly)
                {
                    Debug.Log("[" + character + "] " + message);
                }
            }
        }

        /// <summary>
        /// These getters expose panel toggles to other systems, which see a change on their next
        /// read.
        /// </summary>
        public bool isDebugCamera()
        {
            return mDebugCamera;
        }

        public bool isHideAllTops()
        {
            return mHideAllTops;
        }

        public bool isHideConnections()
        {
            return mHideConnections;
        }

        public bool showExtraDescriptionInfo()
        {
            return mExtraDescriptionInfo;
        }

        public bool inexpensiveBuildings()
        {
            return mInexpensiveBuildings;
        }

        public bool is100PercentInterceptionChance()
        {
            return m100PercentInterceptionChance;
        }
    }
}

/*
 * Collects named performance timers and per-category counts of visible scene objects, and draws
 * either as an IMGUI overlay that toggle turns on or off. PageDown and PageUp step a page index
 * between -1 and 10. Page -1 shows object counts, and every other page lists the timers whose page
 * matches. Object counts are gathered once into a cache, which is dropped whenever a timer page is
 * drawn, so returning to page -1 rescans the scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Manager used for profiling the game.
    /// </summary>
    public class ProfileManager
    {
        /// <summary>
        /// Keyed by timer name, so addTimer replaces an earlier timer that has the same name.
        /// </summary>
        private Dictionary<string, PerformanceTimer> mTimers = new Dictionary<string,PerformanceTimer>();
        /// <summary>
        /// Null until gatherObjectStats fills it, and reset to null by onGui on timer pages.
        /// </summary>
        private Dictionary<string, int> mObjectStats;

        private bool mRenderEnabled;
        /// <summary>
        /// Starts at 0, so the first timer page is shown until PageUp moves to -1.
        /// </summary>
        private int mPage;

        private static ProfileManager mInstance;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProfileManager()
        {
        }

        /// <summary>
        /// Get the singleton instance.
        /// </summary>
        public static ProfileManager getInstance()
        {
            // Created on the first call and reused on every later call.
            if (mInstance == null)
            {
                mInstance = new ProfileManager();
            }
            return mInstance;
        }

        /// <summary>
        /// Called in OnGui().
        /// </summary>
        public void onGui()
        {
            if (mRenderEnabled)
            {
                // The running vertical position of the next label row.
                float top = 100;
                const float columnLeft1 = 100;
                const float columnLeft2 = 300;
                const float columnLeft3 = 400;
                const float columnLeft4 = 500;
                
                if (mPage == -1)
                {
                    // Active object stats
                    gatherObjectStats();

                    int totalObjectCount = 0;
                    GUI.Label(new Rect(columnLeft1, top, 300, 100), "Active object stats");
                    top += 40;

                    foreach(KeyValuePair<string, int> pair in mObjectStats)
                    {
                        GUI.Label(new Rect(columnLeft1, top, 400, 100), pair.Key + ": " + pair.Value);
                        top += 20;
                        totalObjectCount += pair.Value;
                    }

                    top += 10;
                    GUI.Label(new Rect(columnLeft1, top, 300, 100), "Total: " + totalObjectCount);
                }
                else
                {
                    mObjectStats = null;

                    GUI.Label(new Rect(columnLeft1, top, 200, 100), "Timer");
                    GUI.Label(new Rect(columnLeft2, top, 200, 100), "Last (us)");
                    GUI.Label(new Rect(columnLeft3, top, 200, 100), "Average (us)");
                    GUI.Label(new Rect(columnLeft4, top, 200, 100), "% of 60Hz");
                    // Clear resets every timer, including those on other pages.
                    if (GUI.Button(new Rect(600, top, 80, 40), "Clear"))
                    {
                        clear();
                    }

                    foreach (PerformanceTimer timer in mTimers.Values)
                    {
                        if (timer.getPage() == mPage)
                        {
                            top += 20;
                            long average = timer.getAverageMicros();
                            GUI.Label(new Rect(columnLeft1, top, 200, 100), timer.getName());
                            GUI.Label(new Rect(columnLeft2, top, 200, 100), timer.getLastMicros().ToString());
                            GUI.Label(new Rect(columnLeft3, top, 200, 100), average.ToString());
                            // The average in microseconds times 0.006 gives its share of a 60Hz
                            // frame of about 16,667 us; for example, 1000 us shows 6.00%.
                            GUI.Label(new Rect(columnLeft4, top, 200, 100), (average * 0.006f).ToString("n2")+"%");
                        }
                    }

                    top += 30;
                }
            }

            if (Event.current.type == EventType.KeyDown)
            {
                // Keys are handled even while drawing is disabled. The bounds keep mPage within
                // -1..10.
                if (mPage < 10 && Event.current.keyCode == KeyCode.PageDown)
                {
                    ++mPage;
                }
                if (mPage > -1 && Event.current.keyCode == KeyCode.PageUp)
                {
                    --mPage;
                }
            }
        }

        private void clear()
        {
            foreach (PerformanceTimer timer in mTimers.Values)
            {
                timer.clear();
            }
        }

        public void toggle()
        {
            mRenderEnabled = !mRenderEnabled;
        }

        public void addTimer(PerformanceTimer timer)
        {
            mTimers[timer.getName()] = timer;
        }

        public void gatherObjectStats()
        {
            if (mObjectStats == null)
            {
                mObjectStats = new Dictionary<string, int>();
                // FindObjectsOfType returns only active objects. Only roots start the recursion,
                // so each object is reached once through its hierarchy.
                GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();

                foreach (GameObject gameObject in gameObjects)
                {
                    if (gameObject.transform.parent == null)
                    {
                        addStatsRecursive(null, gameObject);
                    }
                }
            }
        }

        private string getObjectId(GameObject gameObject)
        {
            // A non-default layer wins over a tag. An object on layer 0 with no tag returns null,
            // meaning it has no category of its own.
            if (gameObject.layer != 0)
            {
                return LayerMask.LayerToName(gameObject.layer);
            }

            if (gameObject.tag != "Untagged")
            {
                return gameObject.tag;
            }

            return null;
        }

        private void addStatsRecursive(string id, GameObject gameObject)
        {
            string thisId = getObjectId(gameObject);
            // An object without its own id inherits the nearest ancestor's id; for example, an
            // untagged child of a tagged root is counted under that tag.
            if (thisId != null)
            {
                // Replace id that the parent was part of
                id = thisId;
            }

            string objectId = id;
            // With no id from itself or any ancestor, the object is counted under its own name
            // plus its parent's name.
            if (objectId == null)
            {
                objectId = gameObject.name;
                if(gameObject.transform.parent != null)
                {
                    // Add the parent for clarification, e.g. "Cube (Erosion)" instead of simply "Cube"
                    objectId += " (" + gameObject.transform.parent.gameObject.name + ")"; 
                }
            }

            // Count it for statistics
            if (gameObject.activeInHierarchy)
            {
                // Only active objects with an enabled Renderer are counted, but uncounted objects
                // still pass their id down to their children.
                if (gameObject.GetComponent<Renderer>() != null && gameObject.GetComponent<Renderer>().enabled)
                {
                    int count = 0;
                    if (mObjectStats.TryGetValue(objectId, out count))
                    {
                        mObjectStats[objectId] = count + 1;
                    }
                    else
                    {
                        mObjectStats[objectId] = 1;
                    }
                }
            }

            // Recurse over all children
            foreach (Transform childTransform in gameObject.transform)
            {
                // This passes id rather than objectId, so name-based fallbacks are never inherited
                // by children.
                addStatsRecursive(id, childTransform.gameObject);
            }
        }

        public void removeObject(string tag)
        {
            // Expects gatherObjectStats to have built mObjectStats. Keys not already counted are
            // ignored.
            if (mObjectStats.ContainsKey(tag))
            {
                mObjectStats[tag] = mObjectStats[tag] - 1;
            }
        }
    }
}

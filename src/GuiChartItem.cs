/*
 * A chart row holding references to a caller's per-name count histories and visibility toggles, so
 * later edits to those dictionaries show up here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
    public class GuiChartItem : GuiWindowItem
    {
        private Dictionary<String, CountHistory> mData;
        private Dictionary<String, RefBool> mObjectsToShow;

        public GuiChartItem(Dictionary<String, CountHistory> data, Dictionary<String, RefBool> objectsToShow)
        {
            mData = data;
            mObjectsToShow = objectsToShow;
            // Fixed at 30% of screen height, e.g. 324 pixels on a 1080-pixel screen.
            mHeight = Screen.height * 0.3f;
        }

        public Dictionary<String, CountHistory> getData()
        {
            return mData;
        }

        public bool isStatEnabled(String name)
        {
            // A name with no toggle entry counts as hidden.
            if (mObjectsToShow.ContainsKey(name))
            {
                return mObjectsToShow[name].get();
            }
            return false;
        }
    }
}

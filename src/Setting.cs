/*
 * Stores a named choice among string values, each paired with a display label, and tracks the
 * selected index; increaseValue and decreaseValue step through it with wrap-around.
 */
using System.Collections.Generic;

namespace Planetbase
{
    public class Setting
    {
        private string mName;
        private int mValue;
        private List<string> mValues = new List<string>();
        /// <summary>
        /// Parallel to mValues: the same index gives a stored value and its label.
        /// </summary>
        private List<string> mVisibleValues = new List<string>();

        public Setting(string name)
        {
            this.mName = name;
        }

        public string getName()
        {
            return mName;
        }

        public int getValue()
        {
            return mValue;
        }

        public List<string> getValues()
        {
            return mValues;
        }

        public void addValue(string value)
        {
            addValue(value, value);
        }

        public void addValue(string value, string visibleValue)
        {
            mValues.Add(value);
            mVisibleValues.Add(visibleValue);
        }

        public bool increaseValue()
        {
            // Wraps past the end: with 3 values, index 2 becomes 0. With no values, the modulo
            // divides by zero.
            mValue = (mValue + 1) % mValues.Count;
            return true;
        }

        public bool decreaseValue()
        {
            --mValue;
            if (mValue < 0)
            {
                // Stepping below 0 wraps to the last value.
                mValue = mValues.Count - 1;
            }
            return true;
        }

        public void setValue(int value)
        {
            // No range check is made. getStringValue then throws for an out-of-range index, while
            // getVisibleValue returns an empty string.
            mValue = value;
        }

        public string getStringValue()
        {
            return mValues[mValue];
        }

        public string getVisibleValue()
        {
            return (mValue >= 0) && (mValue < mVisibleValues.Count) ? mVisibleValues[mValue] : string.Empty;
        }

        public void setStringValue(string value)
        {
            for (int index = 0, count = mValues.Count; index < count; ++index)
            {
                // Selects the first matching value; a value that is not in the list leaves the
                // index unchanged.
                if (mValues[index] == value)
                {
                    mValue = index;
                    break;
                }
            }
        }
    }
}

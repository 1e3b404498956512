/*
 * Represents one input slot bound to either a keyboard or joystick key or a joystick half-axis,
 * and reads its state from Unity's Input on each call. A key takes precedence over an axis in
 * getValue, justUp and getDescription, and setKey, setAxis and clear keep at most one of the two
 * set. Static helpers decide which keys may be bound, turn keys and axes into display text, and
 * split each joystick axis into a negative and a positive half in the range 0 to 1. Saving writes
 * the key code and the axis as named child elements.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class InputAction
    {
        /// <summary>
        /// Copies both fields, so the new action is independent of the source.
        /// </summary>
        public InputAction(InputAction action)
        {
            mKeyCode = action.mKeyCode;
            mAxis = action.mAxis;
        }

        /// <summary>
        /// mAxis keeps its default value here; only setKey and setAxis explicitly reset the other
        /// field.
        /// </summary>
        public InputAction(KeyCode keyCode)
        {
            mKeyCode = keyCode;			
        }

        public InputAction(InputAxis axis)
        {
            mAxis = axis;			
        }

        public KeyCode getKeyCode()
        {
            return mKeyCode;
        }

        public InputAxis getAxis()
        {
            return mAxis;
        }

        public void setKey(KeyCode keyCode)
        {
            mKeyCode = keyCode;
            mAxis = InputAxis.None;
        }

        public void setAxis(InputAxis axis)
        {
            // Key code 0 is KeyCode.None, which getValue, justUp and getDescription read as no key
            // bound.
            mKeyCode = 0;
            mAxis = axis;
        }

        public void clear()
        {
            mKeyCode = 0;
            mAxis = InputAxis.None;
        }

        public string getDescription()
        {
            // The key is checked first, so a slot holding both a key and an axis is described by
            // its key. An empty slot yields an empty string, which ActionMapping treats as a
            // signal to try its next slot.
            if (mKeyCode != 0)
            {
                return keycodeToString(mKeyCode);
            }

            if (mAxis != InputAxis.None)
            {
                return axisToString(mAxis);
            }

            return System.String.Empty;
        }

        /// <summary>
        /// Accepts only the bindable keys listed here; the ranges rely on consecutive values in
        /// Unity's KeyCode enum, such as Alpha0 through Alpha9. Function keys stop at F8, and keys
        /// such as Space, Escape or the modifiers return false.
        /// </summary>
        public static bool isValidKey(KeyCode keyCode)
        {
            // Alphanumeric
            if (keyCode >= KeyCode.A && keyCode <= KeyCode.Z || keyCode >= KeyCode.Alpha0 && keyCode <= KeyCode.Alpha9)
            {
                return true;
            }

            // Keypad
            if (keyCode >= KeyCode.Keypad0 && keyCode <= KeyCode.Keypad9)
            {
                return true;
            }

            // Function keys
            if (keyCode >= KeyCode.F1 && keyCode <= KeyCode.F8)
            {
                return true;
            }

            // Joystick
            if (keyCode >= KeyCode.JoystickButton0 && keyCode <= KeyCode.JoystickButton19)
            {
                return true;
            }

            // Other
            if (keyCode == KeyCode.Tab || keyCode == KeyCode.Plus || keyCode == KeyCode.Minus || keyCode == KeyCode.LeftBracket || keyCode == KeyCode.RightBracket || keyCode == KeyCode.KeypadPlus || keyCode == KeyCode.KeypadMinus || keyCode == KeyCode.KeypadDivide || keyCode == KeyCode.KeypadMultiply || keyCode == KeyCode.KeypadPeriod || keyCode == KeyCode.Equals || keyCode == KeyCode.Delete || keyCode == KeyCode.Backspace || keyCode == KeyCode.LeftArrow || keyCode == KeyCode.RightArrow || keyCode == KeyCode.UpArrow || keyCode == KeyCode.DownArrow)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a key to its on-screen label, using localized strings for joystick buttons, the
        /// keypad, the arrow keys, Delete and Backspace; any other key falls back to its enum name,
        /// such as A or F1.
        /// </summary>
        public static string keycodeToString(KeyCode keycode)
        {
            // Strings
            switch (keycode)
            {
                // Joystick
                case UnityEngine.KeyCode.JoystickButton0:
                case UnityEngine.KeyCode.JoystickButton1:
                case UnityEngine.KeyCode.JoystickButton2:
                case UnityEngine.KeyCode.JoystickButton3:
                case UnityEngine.KeyCode.JoystickButton4:
                case UnityEngine.KeyCode.JoystickButton5:
                case UnityEngine.KeyCode.JoystickButton6:
                case UnityEngine.KeyCode.JoystickButton7:
                case UnityEngine.KeyCode.JoystickButton8:
                case UnityEngine.KeyCode.JoystickButton9:
                case UnityEngine.KeyCode.JoystickButton10:
                case UnityEngine.KeyCode.JoystickButton11:
                case UnityEngine.KeyCode.JoystickButton12:
                case UnityEngine.KeyCode.JoystickButton13:
                case UnityEngine.KeyCode.JoystickButton14:
                case UnityEngine.KeyCode.JoystickButton15:
                case UnityEngine.KeyCode.JoystickButton16:
                case UnityEngine.KeyCode.JoystickButton17:
                case UnityEngine.KeyCode.JoystickButton18:
                case UnityEngine.KeyCode.JoystickButton19:
                    // JoystickButton0 has value 330 in Unity's KeyCode, so JoystickButton3 (333)
                    // gives 3, which is passed as a number to the joystick_button string.
                    return StringList.get("joystick_button", (float)keycode - 330);

                // Numbers
                case UnityEngine.KeyCode.Alpha0:
                case UnityEngine.KeyCode.Alpha1:
                case UnityEngine.KeyCode.Alpha2:
                case UnityEngine.KeyCode.Alpha3:
                case UnityEngine.KeyCode.Alpha4:
                case UnityEngine.KeyCode.Alpha5:
                case UnityEngine.KeyCode.Alpha6:
                case UnityEngine.KeyCode.Alpha7:
                case UnityEngine.KeyCode.Alpha8:
                case UnityEngine.KeyCode.Alpha9:
                    // Alpha0 is 48, so Alpha7 (55) becomes "7".
                    return ((int)keycode - 48).ToString();

                // Keypad
                case UnityEngine.KeyCode.Keypad0:
                case UnityEngine.KeyCode.Keypad1:
                case UnityEngine.KeyCode.Keypad2:
                case UnityEngine.KeyCode.Keypad3:
                case UnityEngine.KeyCode.Keypad4:
                case UnityEngine.KeyCode.Keypad5:
                case UnityEngine.KeyCode.Keypad6:
                case UnityEngine.KeyCode.Keypad7:
                case UnityEngine.KeyCode.Keypad8:
                case UnityEngine.KeyCode.Keypad9:
                    // Keypad0 is 256, so Keypad5 (261) becomes the keypad label followed by " 5".
                    return StringList.get("keypad") + " " + ((int)keycode - 256).ToString();

                // Various symbols
                case UnityEngine.KeyCode.Minus:
                    return "-";

                case UnityEngine.KeyCode.Plus:
                    return "+";

                case UnityEngine.KeyCode.Equals:
                    return "=";

                case UnityEngine.KeyCode.LeftBracket:
                    return "[";

                case UnityEngine.KeyCode.RightBracket:
                    return "]";

                case UnityEngine.KeyCode.UpArrow:
                    return StringList.get("keycode_up_arrow");

                case UnityEngine.KeyCode.DownArrow:
                    return StringList.get("keycode_down_arrow");

                case UnityEngine.KeyCode.LeftArrow:
                    return StringList.get("keycode_left_arrow");

                case UnityEngine.KeyCode.RightArrow:
                    return StringList.get("keycode_right_arrow");

                case UnityEngine.KeyCode.KeypadPlus:
                    return StringList.get("keypad") + " +";

                case UnityEngine.KeyCode.KeypadMinus:
                    return StringList.get("keypad") + " -";

                case UnityEngine.KeyCode.KeypadDivide:
                    return StringList.get("keypad") + " /";

                case UnityEngine.KeyCode.KeypadMultiply:
                    return StringList.get("keypad") + " *";

                case UnityEngine.KeyCode.KeypadPeriod:
                    return StringList.get("keypad") + " .";

                case UnityEngine.KeyCode.Delete:
                    return StringList.get("keycode_delete");

                case UnityEngine.KeyCode.Backspace:
                    return StringList.get("keycode_backspace");

                default:
                    break;

            }

            return keycode.ToString();
        }

        /// <summary>
        /// Splits each raw joystick axis into two halves: the negative half negates the reading,
        /// and Clamp01 drops the other direction. For example, a raw JoystickX of -0.6 gives 0.6
        /// for JoystickXNegative and 0 for JoystickXPositive. The axis names must exist in the
        /// project's Input Manager settings, and None or any unlisted value gives 0.
        /// </summary>
        public static float getAxis(InputAxis axis)
        {
            switch (axis)
            {
                case InputAxis.JoystickXNegative:
                    return Mathf.Clamp01(-Input.GetAxisRaw("JoystickX"));

                case InputAxis.JoystickXPositive:
                    return Mathf.Clamp01(Input.GetAxisRaw("JoystickX"));

                case InputAxis.JoystickYNegative:
                    return Mathf.Clamp01(-Input.GetAxisRaw("JoystickY"));

                case InputAxis.JoystickYPositive:
                    return Mathf.Clamp01(Input.GetAxisRaw("JoystickY"));

                case InputAxis.JoystickAxis3Negative:
                    return Mathf.Clamp01(-Input.GetAxisRaw("JoystickAxis3"));

                case InputAxis.JoystickAxis3Positive:
                    return Mathf.Clamp01(Input.GetAxisRaw("JoystickAxis3"));

                case InputAxis.JoystickAxis4Negative:
                    return Mathf.Clamp01(-Input.GetAxisRaw("JoystickAxis4"));

                case InputAxis.JoystickAxis4Positive:
                    return Mathf.Clamp01(Input.GetAxisRaw("JoystickAxis4"));

                case InputAxis.JoystickAxis5Negative:
                    return Mathf.Clamp01(-Input.GetAxisRaw("JoystickAxis5"));

                case InputAxis.JoystickAxis5Positive:
                    return Mathf.Clamp01(Input.GetAxisRaw("JoystickAxis5"));

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Labels use the joystick_axis strings with the axis name as argument; None or any
        /// unlisted value gives the fixed text Unknown Axis.
        /// </summary>
        public static string axisToString(InputAxis axis)
        {
            switch (axis)
            {
                case InputAxis.JoystickXNegative:
                    return StringList.get("joystick_axis_negative", "X");

                case InputAxis.JoystickXPositive:
                    return StringList.get("joystick_axis_positive", "X");

                case InputAxis.JoystickYNegative:
                    return StringList.get("joystick_axis_negative", "Y");

                case InputAxis.JoystickYPositive:
                    return StringList.get("joystick_axis_positive", "Y");

                case InputAxis.JoystickAxis3Negative:
                    return StringList.get("joystick_axis_negative", "3");

                case InputAxis.JoystickAxis3Positive:
                    return StringList.get("joystick_axis_positive", "3");

                case InputAxis.JoystickAxis4Negative:
                    return StringList.get("joystick_axis_negative", "4");

                case InputAxis.JoystickAxis4Positive:
                    return StringList.get("joystick_axis_positive", "4");

                case InputAxis.JoystickAxis5Negative:
                    return StringList.get("joystick_axis_negative", "5");

                case InputAxis.JoystickAxis5Positive:
                    return StringList.get("joystick_axis_positive", "5");

                default:
                    return "Unknown Axis";
            }
        }

        public float getValue()
        {
            if (mKeyCode != KeyCode.None)
            {
                // A key reads as 1 while held and 0 otherwise, so keys and axes share the 0 to 1
                // range that ActionMapping compares against zero.
                return (Input.GetKey(mKeyCode) ? 1.0f : 0.0f);
            }

            if (mAxis != InputAxis.None)
            {
                return getAxis(mAxis);
            }

            return 0.0f;
        }

        public bool justUp()
        {
            // Axis-bound slots never report a release, so justUp stays false for them even after
            // the stick returns to rest.
            if (mKeyCode != KeyCode.None)
            {
                return Input.GetKeyUp(mKeyCode);
            }

            return false;
        }

        /// <summary>
        /// Copies values rather than the object, so callers keep their existing reference.
        /// </summary>
        public void copyFrom(InputAction inputAction)
        {
            mKeyCode = inputAction.mKeyCode;
            mAxis = inputAction.mAxis;
        }

        public void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name);
            // Both fields are written even when one is unset, so deserialize can read both
            // elements back by name.
            Serialization.serializeEnum<KeyCode>(node, "key-code", mKeyCode);
            Serialization.serializeEnum<InputAxis>(node, "axis", mAxis);
        }

        public void deserialize(XmlNode node)
        {
            // Looks up the key-code and axis elements by name, so their order in the node does not
            // matter.
            mKeyCode = Serialization.deserializeEnum<KeyCode>(node["key-code"]);
            mAxis = Serialization.deserializeEnum<InputAxis>(node["axis"]);
        }

        /// <summary>
        /// Holds KeyCode.None when the axis constructor is used, since enum fields start at 0.
        /// </summary>
        private KeyCode mKeyCode;
        private InputAxis mAxis;
    }
}

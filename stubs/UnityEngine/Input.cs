// Part of the engine stand-in: stands in for the engine's input (Input, KeyCode, the GUI Event and EventType)
// and gives the host program HostInput to feed the mouse, the keys and typed text between frames.
// Held state lasts until released; down/up edges last exactly one frame (cleared by Input.endFrameInternal).
// Every press/release is also queued as a GUI event; each OnGUI pass gets the next queued event (one per frame),
// or a Repaint event when none is waiting.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Key codes with the engine's numeric values (letters and digits are their ASCII codes).</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Escape = 27, Space = 32, Plus = 43, Minus = 45,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Equals = 61, LeftBracket = 91, RightBracket = 93,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10,
        RightShift = 303, LeftShift = 304,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18, JoystickButton19
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Used = 12 }

    /// <summary>The GUI event of the running OnGUI pass; null outside OnGUI, as in the engine.</summary>
    public class Event
    {
        public EventType type;
        public KeyCode keyCode;
        public int button;
        public bool shift;
        /// <summary>The wheel's turn in lines for ScrollWheel (positive scrolls down).</summary>
        public Vector2 delta;
        internal Vector2 screenMousePosition;

        public static Event current { get; set; }

        /// <summary>Mouse position in GUI coordinates (top-left origin), relative to the open scroll views.</summary>
        public Vector2 mousePosition
        {
            get => screenMousePosition - GUI.offsetInternal;
            set => screenMousePosition = value + GUI.offsetInternal;
        }

        public void Use() { type = EventType.Used; }

        internal static Event create(EventType type, KeyCode keyCode, int button) =>
            new Event { type = type, keyCode = keyCode, button = button, screenMousePosition = Input.guiMousePosition, shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) };
    }

    public static class Input
    {
        internal static Vector2 guiMousePosition;
        /// <summary>This frame's wheel turn in lines (positive scrolls down).</summary>
        internal static float wheelLines;
        internal static readonly StringBuilder typedText = new StringBuilder();
        internal static readonly Queue<Event> events = new Queue<Event>();
        internal static readonly HashSet<int> buttonsHeld = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        /// <summary>Screen pixels with the origin at the bottom left, as the engine gives it.</summary>
        public static Vector3 mousePosition => new Vector3(guiMousePosition.x, Screen.height - guiMousePosition.y, 0f);

        /// <summary>True while held, and in the frame it went down even if it was released before the frame.</summary>
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key) || keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetMouseButton(int button) => buttonsHeld.Contains(button) || buttonsDown.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);

        /// <summary>The "Zoom" axis is the wheel: 0.1 a line (a notch), positive turned forward (scrolling up). No
        /// joystick here: its axes stay 0.</summary>
        public static float GetAxisRaw(string axisName) => axisName == "Zoom" ? -0.1f * wheelLines : 0f;

        /// <summary>Nothing to start: the host sets this frame's state and edges before the frame runs.</summary>
        internal static void beginFrameInternal()
        {
        }

        /// <summary>Ends this frame's down/up edges; input given by the host before the next frame belongs to it.</summary>
        internal static void endFrameInternal()
        {
            buttonsDown.Clear();
            buttonsUp.Clear();
            keysDown.Clear();
            keysUp.Clear();
            wheelLines = 0f;
        }

        internal static void resetInternal()
        {
            endFrameInternal();
            buttonsHeld.Clear();
            keysHeld.Clear();
            events.Clear();
            typedText.Clear();
            guiMousePosition = Vector2.zero;
        }
    }

    /// <summary>
    /// The host program's side of the input: call these between frames (PlayerLoop.RunFrame). A press and a release
    /// given before the same frame both count for that frame's Input edges; their GUI events reach OnGUI one per frame
    /// (MouseDown, then MouseUp in the next frame), so a GUI click needs two frames: MouseDown(b); RunFrame; MouseUp(b); RunFrame.
    /// </summary>
    public static class HostInput
    {
        /// <summary>Moves the mouse; GUI coordinates (pixels, origin at the top left of the screen).</summary>
        public static void SetMousePosition(float x, float y) { Input.guiMousePosition = new Vector2(x, y); }

        /// <summary>Button 0 left, 1 right, 2 middle.</summary>
        public static void MouseDown(int button)
        {
            Input.buttonsHeld.Add(button);
            Input.buttonsDown.Add(button);
            Input.events.Enqueue(Event.create(EventType.MouseDown, KeyCode.None, button));
        }

        public static void MouseUp(int button)
        {
            Input.buttonsHeld.Remove(button);
            Input.buttonsUp.Add(button);
            Input.events.Enqueue(Event.create(EventType.MouseUp, KeyCode.None, button));
        }

        /// <summary>Turns the mouse wheel by this many lines (positive scrolls down): a GUI event, and the next frame's Zoom axis.</summary>
        public static void Scroll(float lines)
        {
            Event wheel = Event.create(EventType.ScrollWheel, KeyCode.None, 0);
            wheel.delta = new Vector2(0f, lines);
            Input.events.Enqueue(wheel);
            Input.wheelLines += lines;
        }

        /// <summary>Does nothing for a key already held.</summary>
        public static void KeyDown(KeyCode key)
        {
            if (Input.keysHeld.Add(key))
            {
                Input.keysDown.Add(key);
                Input.events.Enqueue(Event.create(EventType.KeyDown, key, 0));
            }
        }

        /// <summary>Does nothing for a key not held.</summary>
        public static void KeyUp(KeyCode key)
        {
            if (Input.keysHeld.Remove(key))
            {
                Input.keysUp.Add(key);
                Input.events.Enqueue(Event.create(EventType.KeyUp, key, 0));
            }
        }

        /// <summary>Characters for the focused text field in the next OnGUI pass ('\b' deletes one); dropped when no field has focus.</summary>
        public static void TypeText(string text) { Input.typedText.Append(text); }

        /// <summary>Releases everything and forgets queued events, typed text and text-field focus.</summary>
        public static void Reset()
        {
            Input.resetInternal();
            GUI.resetInternal();
        }
    }
}

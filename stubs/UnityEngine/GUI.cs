// Part of the engine stand-in: stands in for the engine's immediate-mode GUI (GUI, GUIContent, GUIStyle,
// GUIStyleState, GUISkin, RectOffset, TextAnchor, FontStyle, TextClipping, Font). Nothing is drawn: every control
// call of the OnGUI pass is recorded (GUI.lastFrameControls, rects in screen space after the scroll-view offsets)
// and the controls answer the pass's event (Event.current) the way the engine's do:
// - Button/Toggle/TextField/TextArea/HorizontalSlider take a MouseDown or MouseUp that lands inside their visible
//   rect and Use() it, so the FIRST control drawn under the point wins; Button answers true and Toggle flips on
//   MouseUp (any mouse button; Event.current.button tells which). Controls drawn while GUI.enabled is false are
//   recorded but take no events.
// - a press inside a text field focuses it (any other press removes the focus); the focused field takes the text
//   the host typed (HostInput.TypeText, '\b' deletes) and a KeyDown of Backspace deletes the last character.
// - GUI.tooltip is the tooltip of the last drawn control under the mouse.
// Text size is measured with a fixed glyph: 0.6 * fontSize wide, 1.2 * fontSize high (fontSize 0 means 12).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft = 3, MiddleCenter, MiddleRight, LowerLeft }

    public enum FontStyle { Normal, Bold, BoldAndItalic = 3 }

    public enum TextClipping { Overflow, Clip }

    /// <summary>A font asset; only a name here (no glyphs: text is measured with a fixed glyph size).</summary>
    public class Font : Object
    {
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset();
        public TextAnchor alignment;
        public TextClipping clipping;
        public Vector2 contentOffset;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public bool richText;
        public bool wordWrap;

        public GUIStyle() { }

        /// <summary>A copy with its own states and offsets.</summary>
        public GUIStyle(GUIStyle other)
        {
            normal = copy(other.normal);
            hover = copy(other.hover);
            active = copy(other.active);
            border = copy(other.border);
            margin = copy(other.margin);
            padding = copy(other.padding);
            alignment = other.alignment;
            clipping = other.clipping;
            contentOffset = other.contentOffset;
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            richText = other.richText;
            wordWrap = other.wordWrap;
        }

        static GUIStyleState copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
        static RectOffset copy(RectOffset o) => new RectOffset(o.left, o.right, o.top, o.bottom);

        float glyphWidth => 0.6f * (fontSize > 0 ? fontSize : 12);
        float lineHeight => 1.2f * (fontSize > 0 ? fontSize : 12);

        string[] lines(GUIContent content)
        {
            string text = content.text ?? "";
            return (richText ? Regex.Replace(text, "<[^<>]*>", "") : text).Split('\n');
        }

        /// <summary>Unwrapped size: the longest line's width and one line height per line, plus the padding.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] textLines = lines(content);
            int longest = 0;
            foreach (string line in textLines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * glyphWidth + padding.left + padding.right, textLines.Length * lineHeight + padding.top + padding.bottom);
        }

        /// <summary>Height at this width: with wordWrap each line takes as many rows as its characters need.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            int perRow = Math.Max(1, (int)((width - padding.left - padding.right) / glyphWidth));
            int rows = 0;
            foreach (string line in lines(content))
            {
                rows += wordWrap ? Math.Max(1, (line.Length + perRow - 1) / perRow) : 1;
            }
            return rows * lineHeight + padding.top + padding.bottom;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), toggle = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
    }

    public enum GuiControlKind { Label, Box, Button, Toggle, TextField, TextArea, HorizontalSlider, DrawTexture }

    /// <summary>One control drawn in an OnGUI pass, for the host program.</summary>
    public class GuiRecord
    {
        public GuiControlKind Kind;
        /// <summary>Screen space, GUI coordinates (top-left origin), after the scroll-view offsets.</summary>
        public Rect Rect;
        /// <summary>The part of Rect inside the enclosing scroll views (zero size when scrolled out of view); clicks land only here.</summary>
        public Rect VisibleRect;
        /// <summary>Text (never null); for a TextField/TextArea its value, for a slider its value, for a toggle its text.</summary>
        public string Text;
        public string Tooltip;
        /// <summary>Name of the drawn texture or content image, or null.</summary>
        public string Image;
        /// <summary>GUI.enabled when drawn: disabled controls take no clicks.</summary>
        public bool Enabled;
        /// <summary>Toggle state after this pass (false for other kinds).</summary>
        public bool On;

        public override string ToString() =>
            $"{Kind} [{Rect.x:F0},{Rect.y:F0} {Rect.width:F0}x{Rect.height:F0}]{(Enabled ? "" : " disabled")}{(On ? " on" : "")} \"{Text}\"" +
            (string.IsNullOrEmpty(Tooltip) ? "" : $" tooltip \"{Tooltip}\"") + (Image == null ? "" : $" image {Image}");
    }

    public static class GUI
    {
        struct ScrollGroup { public Vector2 offset; public Rect clip; }

        static readonly List<ScrollGroup> sGroups = new List<ScrollGroup>();
        static List<GuiRecord> sControls = new List<GuiRecord>();
        static IReadOnlyList<GuiRecord> sLastFrameControls = new List<GuiRecord>();
        static int sTextControlIndex, sFocusedTextControl = -1;
        static bool sFocusClaimed;
        static EventType sFrameEventType;

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static bool enabled = true;
        public static string tooltip = "";

        /// <summary>The controls recorded in the last finished OnGUI pass, in drawing order.</summary>
        public static IReadOnlyList<GuiRecord> lastFrameControls => sLastFrameControls;

        /// <summary>Offset from the current GUI coordinates to the screen (sum of the open scroll views).</summary>
        internal static Vector2 offsetInternal => sGroups.Count > 0 ? sGroups[sGroups.Count - 1].offset : Vector2.zero;

        static Rect clipRect => sGroups.Count > 0 ? sGroups[sGroups.Count - 1].clip : new Rect(float.MinValue / 4, float.MinValue / 4, float.MaxValue / 2, float.MaxValue / 2);

        static Rect intersect(Rect a, Rect b)
        {
            float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
            return new Rect(x, y, Math.Max(0f, Math.Min(a.xMax, b.xMax) - x), Math.Max(0f, Math.Min(a.yMax, b.yMax) - y));
        }

        static GuiRecord record(GuiControlKind kind, Rect position, string text, string tip, Texture image)
        {
            Vector2 offset = offsetInternal;
            Rect screen = new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height);
            GuiRecord control = new GuiRecord { Kind = kind, Rect = screen, VisibleRect = intersect(screen, clipRect), Text = text ?? "", Tooltip = tip ?? "", Image = image != null ? image.name : null, Enabled = enabled };
            sControls.Add(control);
            if (!string.IsNullOrEmpty(tip) && control.VisibleRect.Contains(Input.guiMousePosition))
            {
                tooltip = tip;
            }
            return control;
        }

        /// <summary>True (and the event used) when this enabled control takes the pass's mouse press or release.</summary>
        static bool takesMouse(GuiRecord control)
        {
            Event e = Event.current;
            if (e == null || !control.Enabled || (e.type != EventType.MouseDown && e.type != EventType.MouseUp) || !control.VisibleRect.Contains(e.screenMousePosition))
            {
                return false;
            }
            e.Use();
            return true;
        }

        static bool clicked(GuiRecord control)
        {
            bool release = Event.current != null && Event.current.type == EventType.MouseUp;
            return takesMouse(control) && release;
        }

        public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { record(GuiControlKind.Label, position, content.text, content.tooltip, content.image); }

        public static void Box(Rect position, string text) { Box(position, text, skin.box); }
        public static void Box(Rect position, string text, GUIStyle style) { record(GuiControlKind.Box, position, text, null, null); }

        public static bool Button(Rect position, string text) => Button(position, new GUIContent(text), skin.button);
        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, new GUIContent(text), style);
        public static bool Button(Rect position, Texture image, GUIStyle style) => Button(position, new GUIContent(image), style);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => clicked(record(GuiControlKind.Button, position, content.text, content.tooltip, content.image));

        public static bool Toggle(Rect position, bool value, string text)
        {
            GuiRecord control = record(GuiControlKind.Toggle, position, text, null, null);
            control.On = clicked(control) ? !value : value;
            return control.On;
        }

        public static string TextField(Rect position, string text, GUIStyle style) => textControl(GuiControlKind.TextField, position, text);
        public static string TextArea(Rect position, string text) => textControl(GuiControlKind.TextArea, position, text);
        public static string TextArea(Rect position, string text, GUIStyle style) => textControl(GuiControlKind.TextArea, position, text);

        static string textControl(GuiControlKind kind, Rect position, string text)
        {
            int index = sTextControlIndex++;
            GuiRecord control = record(kind, position, text, null, null);
            if (takesMouse(control))
            {
                sFocusedTextControl = index;
                sFocusClaimed = true;
            }
            if (sFocusedTextControl == index && control.Enabled)
            {
                var value = new System.Text.StringBuilder(text ?? "");
                foreach (char c in Input.typedText.ToString())
                {
                    if (c == '\b')
                    {
                        if (value.Length > 0) value.Length--;
                    }
                    else if (c != '\n' || kind == GuiControlKind.TextArea)
                    {
                        value.Append(c);
                    }
                }
                Input.typedText.Clear();
                Event e = Event.current;
                if (e != null && e.type == EventType.KeyDown && e.keyCode == KeyCode.Backspace)
                {
                    if (value.Length > 0) value.Length--;
                    e.Use();
                }
                text = value.ToString();
                control.Text = text;
            }
            return text;
        }

        /// <summary>A press or release inside sets the value from the horizontal position of the mouse.</summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            GuiRecord control = record(GuiControlKind.HorizontalSlider, position, null, null, null);
            if (takesMouse(control))
            {
                value = leftValue + (rightValue - leftValue) * Mathf.Clamp01((Event.current.screenMousePosition.x - control.Rect.x) / control.Rect.width);
            }
            control.Text = value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }

        public static void DrawTexture(Rect position, Texture image) { record(GuiControlKind.DrawTexture, position, null, null, image); }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { record(GuiControlKind.DrawTexture, position, null, null, image); }

        /// <summary>
        /// Controls until EndScrollView are placed at position - scrollPosition - viewRect.position and only the part
        /// inside position is visible. The mouse wheel over it scrolls it by 20 pixels a line. Returns the scroll
        /// position clamped to the scrollable range.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Vector2 offset = offsetInternal;
            Rect screen = new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height);
            if (Event.current?.type == EventType.ScrollWheel && screen.Contains(Event.current.screenMousePosition))
            {
                scrollPosition += Event.current.delta * 20f;
                Event.current.Use();
            }
            scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Math.Max(0f, viewRect.width - position.width));
            scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Math.Max(0f, viewRect.height - position.height));
            sGroups.Add(new ScrollGroup { offset = new Vector2(screen.x - scrollPosition.x - viewRect.x, screen.y - scrollPosition.y - viewRect.y), clip = intersect(screen, clipRect) });
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            sGroups.RemoveAt(sGroups.Count - 1);
        }

        /// <summary>Starts an OnGUI pass: fresh record, GUI state reset, Event.current = the next queued host event or a Repaint.</summary>
        internal static void beginFrameInternal()
        {
            sControls = new List<GuiRecord>();
            sGroups.Clear();
            sTextControlIndex = 0;
            sFocusClaimed = false;
            enabled = true;
            color = Color.white;
            backgroundColor = Color.white;
            tooltip = "";
            Event.current = Input.events.Count > 0 ? Input.events.Dequeue() : Event.create(EventType.Repaint, KeyCode.None, 0);
            sFrameEventType = Event.current.type;
        }

        /// <summary>Ends the pass: publishes the record; a press no text field took removes the focus; unread typed text is dropped.</summary>
        internal static void endFrameInternal()
        {
            sLastFrameControls = sControls;
            if ((sFrameEventType == EventType.MouseDown || sFrameEventType == EventType.MouseUp) && !sFocusClaimed)
            {
                sFocusedTextControl = -1;
            }
            Input.typedText.Clear();
            sGroups.Clear();
            Event.current = null;
        }

        internal static void resetInternal()
        {
            sFocusedTextControl = -1;
            sControls = new List<GuiRecord>();
            sLastFrameControls = sControls;
            Event.current = null;
        }
    }
}

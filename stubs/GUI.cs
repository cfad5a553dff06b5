// A plain stand-in for Unity (UnityEngine.GUI, GUIStyle, ScaleMode), written for this project from
// the scripts' calls. Nothing is drawn: each call is recorded, and the last frame's calls are kept
// in GUI.lastFrame. A left click from Input lands on the first interactive control under it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize;

        public GUIStyle()
        {
        }
    }

    public enum ScaleMode
    {
        ScaleToFit
    }

    public class GUICall
    {
        public string kind;
        public Rect rect;
        public string text;
        public float value;
        public Color color;

        public override string ToString()
        {
            string line = kind;
            switch (kind)
            {
                case "Toggle":
                    line += " \"" + text + "\" " + (value != 0f ? "on" : "off");
                    break;
                case "Slider":
                    line += " " + value.ToString("0.###", CultureInfo.InvariantCulture);
                    break;
                case "Grid":
                    line += " " + value.ToString(CultureInfo.InvariantCulture) + " of \"" + text + "\"";
                    break;
                default:
                    line += " \"" + text + "\"";
                    break;
            }
            line += " " + rect;
            if (!color.Equals(Color.white))
                line += " color " + color;
            return line;
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static List<GUICall> lastFrame = new List<GUICall>();
        private static List<GUICall> calls = new List<GUICall>();
        private static bool clickTaken;

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("DrawTexture", position, ReferenceEquals(image, null) ? "" : image.name, 0f);
        }

        /// <summary>
        /// The scale mode is dropped here, so the record reads the same whatever mode is passed,
        /// while Unity fits the image by it.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            DrawTexture(position, image);
        }

        public static void Label(Rect position, string text)
        {
            Record("Label", position, text, 0f);
        }

        /// <summary>
        /// The style, font size included, is dropped here, while Unity draws the label with it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, text);
        }

        public static void Box(Rect position, string text)
        {
            Record("Box", position, text, 0f);
        }

        public static bool Button(Rect position, string text)
        {
            Record("Button", position, text, 0f);
            return TakeClick(position);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            if (TakeClick(position))
                value = !value;
            Record("Toggle", position, text, value ? 1f : 0f);
            return value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            if (TakeClick(position))
            {
                float t = position.width > 0f ? (ClickPoint().x - position.x) / position.width : 0f;
                value = leftValue + Mathf.Clamp01(t) * (rightValue - leftValue);
            }
            Record("Slider", position, "", value);
            return value;
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            if (texts.Length > 0 && TakeClick(position))
            {
                int columns = Math.Max(1, xCount);
                int rows = (texts.Length + columns - 1) / columns;
                Vector2 point = ClickPoint();
                int col = Math.Min(columns - 1, (int)((point.x - position.x) / position.width * columns));
                int row = Math.Min(rows - 1, (int)((point.y - position.y) / position.height * rows));
                selected = Math.Min(col + row * columns, texts.Length - 1);
            }
            Record("Grid", position, string.Join("|", texts), selected);
            return selected;
        }

        private static Vector2 ClickPoint()
        {
            return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }

        // The first interactive control under this frame's click takes it.
        private static bool TakeClick(Rect position)
        {
            if (clickTaken || !Input.leftClickThisFrame || !position.Contains(ClickPoint()))
                return false;
            clickTaken = true;
            return true;
        }

        private static void Record(string kind, Rect position, string text, float value)
        {
            calls.Add(new GUICall { kind = kind, rect = position, text = text ?? "", value = value, color = color });
        }

        internal static void BeginFrame()
        {
            calls = new List<GUICall>();
            color = Color.white;
            clickTaken = false;
        }

        internal static void EndFrame()
        {
            lastFrame = calls;
        }
    }
}

// A plain stand-in for Unity (UnityEngine.Input and KeyCode), written for this project from the
// scripts' calls. The host sets axes, buttons, keys and the mouse; each frame takes what was set
// since the last one, and the Down/Up edges are computed against the previous frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Escape,
        F12
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> pendingAxes = new Dictionary<string, float>();
        private static readonly HashSet<string> pendingButtons = new HashSet<string>();
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static Vector3 pendingMouse = Vector3.zero;
        private static bool pendingClick;

        private static Dictionary<string, float> axes = new Dictionary<string, float>();
        private static HashSet<string> buttons = new HashSet<string>();
        private static HashSet<string> lastButtons = new HashSet<string>();
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        private static bool leftClick;
        private static Vector3 mouse = Vector3.zero;

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // A button is held while the host holds it, or while an axis of that name is not zero.
        public static bool GetButton(string buttonName)
        {
            return buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttons.Contains(buttonName) && !lastButtons.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return !buttons.Contains(buttonName) && lastButtons.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !lastKeys.Contains(key);
        }

        internal static bool leftClickThisFrame
        {
            get { return leftClick; }
        }

        // The host's part.
        public static void SetAxis(string axisName, float value)
        {
            pendingAxes[axisName] = value;
        }

        public static void SetButton(string buttonName, bool held)
        {
            if (held)
                pendingButtons.Add(buttonName);
            else
                pendingButtons.Remove(buttonName);
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                pendingKeys.Add(key);
            else
                pendingKeys.Remove(key);
        }

        // A left click at a GUI point (origin top left) in the next frame; the button is up after.
        public static void Click(float guiX, float guiY)
        {
            pendingMouse = new Vector3(guiX, Screen.height - guiY, 0f);
            pendingClick = true;
        }

        public static void Reset()
        {
            pendingAxes.Clear();
            pendingButtons.Clear();
            pendingKeys.Clear();
            pendingMouse = Vector3.zero;
            pendingClick = false;
            axes = new Dictionary<string, float>();
            buttons = new HashSet<string>();
            lastButtons = new HashSet<string>();
            keys = new HashSet<KeyCode>();
            lastKeys = new HashSet<KeyCode>();
            leftClick = false;
            mouse = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            axes = new Dictionary<string, float>(pendingAxes);
            lastButtons = buttons;
            buttons = new HashSet<string>(pendingButtons);
            foreach (KeyValuePair<string, float> axis in axes)
                if (axis.Value != 0f)
                    buttons.Add(axis.Key);
            lastKeys = keys;
            keys = new HashSet<KeyCode>(pendingKeys);
            leftClick = pendingClick;
            pendingClick = false;
            mouse = pendingMouse;
        }
    }
}

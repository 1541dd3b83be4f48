// Stand-in for the Unity engine, not the engine: input, and value holders that keep what the
// scripts set so that it can be read (Animator, renderers, textures, GUI labels).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Backspace, Tab, Return, Escape, F, K, LeftShift, LeftControl, Mouse0, Mouse1, Mouse2 }

    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        /// <summary>
        /// An axis that was never set gives 0 in this stub. Unity throws an ArgumentException for
        /// an axis name that its input settings do not define.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        // True in the one frame after a press.
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        // Stand-in only: the host's input.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void Press(KeyCode key) { pressed.Add(key); }
        public static void Hold(KeyCode key) { held.Add(key); pressed.Add(key); }
        public static void Release(KeyCode key) { held.Remove(key); }

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
        internal static void Reset()
        {
            axes.Clear();
            held.Clear();
            pressed.Clear();
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
    }

    public class Renderer : Component
    {
        public Material material;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public Color startColor, endColor;
        public float startWidth, endWidth;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }
        /// <summary>
        /// This stub replaces the array, so positionCount becomes the array's length. Unity's
        /// SetPositions leaves positionCount unchanged and copies only that many points.
        /// </summary>
        public void SetPositions(Vector3[] values) { positions = (Vector3[])values.Clone(); }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }
    public class Texture : Object { }
    public class RenderTexture : Texture
    {
        /// <summary>
        /// The arguments are ignored here. In Unity they set the texture's width, height and depth
        /// buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
    }
    public class Font : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }

    public class GUIStyleState
    {
        public Color textColor;
    }
    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            font = other.font;
            fontSize = other.fontSize;
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
        }
    }

    public static class GUI
    {
        // This frame's labels, readable (stand-in only); a texture label keeps the texture's name.
        public static List<(Rect rect, string text)> labels = new List<(Rect, string)>();

        public static void Label(Rect position, string text, GUIStyle style) { labels.Add((position, text)); }
        public static void Label(Rect position, Texture image, GUIStyle style) { labels.Add((position, image ? image.name : "")); }
    }
}

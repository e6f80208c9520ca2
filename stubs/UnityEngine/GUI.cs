// Stand-in of the Unity engine's immediate-mode GUI: GUI, GUIUtility, GUIStyle, GUISkin and
// GUIContent. Each draw is kept as a line in Engine.Draws for the host to show.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class GUI
    {
        private static string owner;
        private static float angle;
        private static Vector2 pivot;

        /// <summary>Each OnGUI call starts unturned.</summary>
        internal static void BeginBehaviour(Behaviour behaviour)
        {
            owner = behaviour.name;
            angle = 0;
        }

        internal static void Turn(float degrees, Vector2 around)
        {
            angle += degrees;
            pivot = around;
        }

        private static void Draw(string what, Rect rect)
        {
            string turned = angle == 0 ? "" : string.Format(CultureInfo.InvariantCulture, " turned {0:0.0} deg about {1}", angle, pivot);
            Engine.Draws.Add(string.Format("{0}: {1} at {2}{3}", owner, what, rect, turned));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Draw("texture " + (image == null ? "none" : image.name), position);
        }

        public static string TextArea(Rect position, string text)
        {
            return TextArea(position, text, null);
        }

        /// <summary>Returns the text with what was typed this frame added.</summary>
        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            text += Input.inputString;
            Draw("text area \"" + text.Replace("\n", "\\n") + "\"", position);
            return text;
        }

        /// <summary>True on the frame that its label is clicked.</summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Draw("button \"" + text + "\"", position);
            return Engine.Click == text;
        }
    }

    public static class GUIUtility
    {
        /// <summary>Turns the later draws of this OnGUI call.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            GUI.Turn(angle, pivotPoint);
        }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public string name = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;

        /// <summary>A fixed advance of 3/5 fontSize per character and a line height of 6/5 fontSize.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = content.text.Split('\n');
            return new Vector2(lines.Max(l => l.Length) * fontSize * 3 / 5f, lines.Length * fontSize * 6 / 5f);
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];

        public GUIStyle GetStyle(string styleName)
        {
            return customStyles.FirstOrDefault(s => s.name == styleName);
        }
    }
}

// Stand-in for Unity's immediate-mode GUI and Gizmos: debug and editor calls draw nothing; a button is clicked in the frame its label is pressed as an action on the input device, and fields return the value given.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        static Color s_Color = Color.white;

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        public static void DrawTexture(Rect position, Texture image) { }

        public static string TextArea(Rect position, string text) { return text; }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return StandIn.InputDevice.GetButtonDown(text); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
    }

    public static class Gizmos
    {
        static Color s_Color = Color.white;
        static Matrix4x4 s_Matrix = Matrix4x4.identity;

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return s_Matrix; }
            set { s_Matrix = value; }
        }

        public static void DrawCube(Vector3 center, Vector3 size) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

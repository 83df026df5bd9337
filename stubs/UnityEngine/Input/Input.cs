// Stand-in for Unity's legacy UnityEngine.Input: no device is read, so nothing is pressed, the
// axes are 0 and the mouse rests at the screen's corner.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        B = 98,
        E = 101,
        Q = 113,
        S = 115,
        W = 119,
        F8 = 289,
        LeftControl = 306,
        LeftAlt = 308,
    }

    public partial class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKey(KeyCode key) => false;
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static float GetAxisRaw(string axisName) => 0f;
    }
}

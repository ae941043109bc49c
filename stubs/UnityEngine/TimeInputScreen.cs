// Stand-ins for UnityEngine.Time, Input and Screen (Unity 4). Time runs with Host.Step; the mouse (finger) is
// set by Host.SetMouse and its edges and "Mouse X"/"Mouse Y" movement are taken at each Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Input
    {
        static float x, y, setX, setY;
        static bool held, setHeld, down, up;
        static float dx, dy;

        public static Vector3 mousePosition { get { return new Vector3(x, y, 0f); } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        // This frame's movement in pixels, times Unity's default mouse sensitivity 0.1.
        public static float GetAxis(string axisName) { return axisName == "Mouse X" ? dx : axisName == "Mouse Y" ? dy : 0f; }

        internal static void Set(float px, float py, bool isHeld) { setX = px; setY = py; setHeld = isHeld; }
        internal static void NextFrame()
        {
            down = setHeld && !held;
            up = !setHeld && held;
            held = setHeld;
            dx = (setX - x) * 0.1f;
            dy = (setY - y) * 0.1f;
            x = setX;
            y = setY;
        }
        // Edges and movement belong to one frame: between frames (a click typed after a release) there are none.
        internal static void EndFrame() { down = up = false; dx = dy = 0f; }
        internal static void Clear() { x = y = setX = setY = dx = dy = 0f; held = setHeld = down = up = false; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }
}

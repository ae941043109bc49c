// Stand-in for UnityEngine.Application (Unity 4) level loading: a load requested by a script happens at the end
// of the frame through Host.LoadScene; AsyncOperation is done once that load has run.
namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public sealed class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static void LoadLevel(string name) { Request(name); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            if (Request(name)) Engine.pendingOps.Add(op);
            return op;
        }

        static bool Request(string name)
        {
            if (!Host.Scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            Engine.pendingLoad = name;
            return true;
        }
    }
}

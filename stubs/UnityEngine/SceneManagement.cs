// Stand-in for UnityEngine.SceneManagement: a build list of scene builders registered by the
// host; a load happens at the end of the frame, then the new objects wake in creation order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> s_BuildList = new List<(string, Action)>();
        private static int s_Active = -1;
        private static int? s_Pending;

        /// <summary>Host side: adds a scene to the build list; its builder creates the scene's objects.</summary>
        public static void AddToBuildSettings(string name, Action build) => s_BuildList.Add((name, build));

        public static int sceneCountInBuildSettings => s_BuildList.Count;

        public static Scene GetActiveScene() => new Scene { buildIndex = s_Active, name = s_Active >= 0 ? s_BuildList[s_Active].name : "" };

        public static void LoadScene(int sceneBuildIndex) => s_Pending = sceneBuildIndex;

        public static void LoadScene(string sceneName) => s_Pending = s_BuildList.FindIndex(s => s.name == sceneName);

        internal static void Reset()
        {
            s_BuildList.Clear();
            s_Active = -1;
            s_Pending = null;
        }

        internal static void LoadPending()
        {
            if (s_Pending is int index)
            {
                s_Pending = null;
                if (index < 0 || index >= s_BuildList.Count)
                {
                    Debug.LogError("Scene " + index + " couldn't be loaded: it is not in the build settings");
                    return;
                }
                foreach (GameObject go in Engine.Objects.ToList())
                {
                    Engine.DestroyNow(go);
                }
                s_Active = index;
                Engine.Loading = true;
                try
                {
                    s_BuildList[index].build();
                }
                finally
                {
                    Engine.Loading = false;
                }
                Engine.WakeAll();
            }
        }
    }
}

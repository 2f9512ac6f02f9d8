// Part of the stand-in for the Unity engine: one scene at a time, built by the builder the host registered for its index.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject g in Engine.Objects)
                if (g.transform.parentT is null)
                    roots.Add(g);
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.ActiveScene;

        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

        // The load happens at the start of the first frame that finds allowSceneActivation true.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Engine.PendingOperation = new AsyncOperation { buildIndex = sceneBuildIndex };
            return Engine.PendingOperation;
        }
    }
}

/*
 * Keeps one SceneLoader as the static Instance, destroying the GameObjects of later copies, and
 * starts asynchronous loads by build index. A load started with activateAtOnce false waits until
 * AllowSceneActivation releases it; only the latest load is kept, and before any load that call
 * does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorlara
{
    public class SceneLoader : MonoBehaviour
    {
        public static SceneLoader Instance { get; private set; }

        private static AsyncOperation loading;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        public void LoadScene(int buildIndex, bool activateAtOnce)
        {
            Debug.Log("Loading scene " + buildIndex);
            loading = SceneManager.LoadSceneAsync(buildIndex);
            loading.allowSceneActivation = activateAtOnce;
        }

        public void AllowSceneActivation()
        {
            if (loading != null)
            {
                loading.allowSceneActivation = true;
            }
        }
    }
}

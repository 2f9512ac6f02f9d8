/*
 * Asks SceneLoader to load scene 1, waits about half a second of frame time, then calls
 * AllowSceneActivation. Config runs only once per run of the game, guarded by a static flag.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara.Title
{
    public class TitleScreen : MonoBehaviour
    {
        private static bool configged = false;

        private void Awake()
        {
            //Call only once
            if (configged == true) return;
            Config();
            configged = true;
        }

        void Start()
        {
            StartCoroutine(LoadLevelAsync());
        }

        IEnumerator LoadLevelAsync()
        {
            //While loading screen displays.
            yield return null;

            SceneLoader.Instance.LoadScene(1, false);

            float readTime = 0.5f;

            // Counts down by Time.deltaTime, so the wait is about 0.5 seconds whatever the frame
            // rate.
            while (readTime > 0f)
            {
                readTime -= Time.deltaTime;
                yield return null;
            }

            SceneLoader.Instance.AllowSceneActivation();
        }

        void Config()
        {
            SignIn();
        }

        void SignIn()
        {
        }
    }
}

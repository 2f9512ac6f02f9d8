using UnityEngine;

namespace Lorlara
{
    public class RateApp : MonoBehaviour
    {
        [SerializeField] GameObject rateMyAppWindow;

        int opens = 0;
        bool rated = false;
        bool initalRate;

        [SerializeField] int timesToOpen = 5;
        [SerializeField] string minItemUnlocked = "de_woolunderwear";
        [SerializeField] string intitalItem = "de_woolshorts";

        string androidUrl = "market://details?id=com.Belrifen.LorlaRa";
        string iosUrl = "itms-apps://itunes.apple.com/app/YOUR_APP_ID";

        void Awake()
        {
            // Each Awake replaces Instance, so the last one to wake wins.
            Instance = this;

            //Cache the times needed to be opened.
            if (PlayerPrefs.HasKey("timesToOpen"))
                timesToOpen = PlayerPrefs.GetInt("timesToOpen");

            //Cache the opens.
            if (PlayerPrefs.HasKey("opens"))
                opens = PlayerPrefs.GetInt("opens");

            //Cache the rated check.
            if (PlayerPrefs.HasKey("rated"))
                rated = PlayerPrefs.GetInt("rated") == 1 ? true : false;

            if (PlayerPrefs.HasKey("initalRate"))
                initalRate = PlayerPrefs.GetInt("initalRate") == 1 ? true : false;

            //Increment the amount of time the game has been opened.
            opens++;

            // The launch count is saved every Awake; for example, the third launch stores 3.
            PlayerPrefs.SetInt("opens", opens);
        }

        public static RateApp Instance
        {
            get;
            private set;
        }

        public static void Check()
        {
            Instance.CheckToRate();
        }

        /// <summary>
        /// Shows the prompt at most once, until ResetHasRated clears the saved flags.
        /// </summary>
        public static void OrderShipped()
        {
            if (!Instance.rated && !Instance.initalRate)
            {
                Instance.BringUpRateMyApp();
                Instance.initalRate = true;
                PlayerPrefs.SetInt("initalRate", Instance.initalRate ? 1 : 0);
            }
        }

        public void CheckToRate()
        {
            if (!rated && !initalRate)
            {
                // Triggers only once the stored count for intitalItem is above 2, meaning at least
                // 3.
                if (GameStats.ContainsInt(intitalItem) && GameStats.GetInt(intitalItem) > 2)
                {
                    BringUpRateMyApp();
                    initalRate = true;
                    PlayerPrefs.SetInt("initalRate", initalRate ? 1 : 0);
                    return;
                }
            }
        }

        public void BringUpRateMyApp()
        {
            Debug.Log("Rating...");
            rateMyAppWindow.SetActive(true);
        }

        public void RateTheApp()
        {
            Application.OpenURL(androidUrl);
            // Once rated is saved, neither check opens the window again.
            rated = true;
            PlayerPrefs.SetInt("rated", rated ? 1 : 0);
            rateMyAppWindow.SetActive(false);
        }

        /// <summary>
        /// Resets the rated information so the rate window will pop up again if required.
        /// </summary>
        public void ResetHasRated ()
        {
            // Only the saved keys change. The fields in memory keep their values until the next
            // Awake reads them.
            PlayerPrefs.SetInt("initalRate", 0);
            PlayerPrefs.SetInt("rated", 0);
        }

        public void Later()
        {
            //Add the amount of time openned to the time we need to open the game in the "int timesToOpen" variable.
            timesToOpen += opens;

            PlayerPrefs.SetInt("timesToOpen", timesToOpen);

            rateMyAppWindow.SetActive(false);
        }
    }
}

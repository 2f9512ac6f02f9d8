/*
 * Initializes Google Play Games on Start, signs the user in and caches the player's achievement
 * list. The static methods report unlocks or open the achievements screen only when the user is
 * authenticated and that cached list is non-empty.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms.GameCenter;

public class PlayGames : MonoBehaviour
{
    /// <summary>
    /// Set after sign-in loads achievements, and used by the static methods as a readiness check.
    /// </summary>
    static IAchievement[] achms;
    void Start()
    {
        Config();
    }

    void Config()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
        SignIn();
    }

    void SignIn()
    {
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("Local User login: " + success);
            // Achievements are loaded whatever the sign-in result, and ProcessLoadedAchievements
            // ignores them unless authenticated.
            Social.LoadAchievements(ProcessLoadedAchievements);
        });
    }

    void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        if (achievements.Length == 0)
            Debug.Log("Error: no achievements found");
        else
            Debug.Log("Got " + achievements.Length + " achievements");
        achms = achievements;
    }

    public static void UnlockAchievement(string id)
    {
        if (Social.localUser.authenticated && achms != null && achms.Length > 0)
        {
            // Reporting 100 percent progress unlocks the achievement.
            Social.ReportProgress(id, 100, (bool success) => {
                Debug.Log("Achievement Success: " + success);
            });
        }
    }

    public static void ShowAchievements()
    {
        if (Social.localUser.authenticated && achms != null && achms.Length>0)
        {
            Social.ShowAchievementsUI();
        }
    }
}

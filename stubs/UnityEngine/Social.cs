// Stands in for Unity's Social API over Google Play Games: the player is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Every call answers at once: authentication and progress reports fail, achievements load
    /// empty, and the UI call only logs.
    /// </summary>
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(new IAchievement[0]);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback(false);
        }

        public static void ShowAchievementsUI()
        {
            StandIn.Engine.Log("Play Games is not signed in");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    internal class Placeholder
    {
    }
}

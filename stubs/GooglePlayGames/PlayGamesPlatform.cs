// Stands in for Google Play Games Services: activation does nothing; Social.localUser never signs in.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public static class PlayGamesPlatform
    {
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static void Activate()
        {
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

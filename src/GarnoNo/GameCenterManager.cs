using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Leaderboard through the engine's Social API. The player is signed in at start; a post made
    /// while signed out fails in the engine, and opening the board signs in first when needed.
    /// </summary>
    public class GameCenterManager : MonoSingleton<GameCenterManager>
    {
        [SerializeField] private string leaderboardId = "level";

        private void Start()
        {
            Social.localUser.Authenticate(success => { });
        }

        public void PostScoreOnLeaderBoard(int score)
        {
            Social.ReportScore(score, leaderboardId, success => { });
        }

        public void ShowLeaderboard()
        {
            if (Social.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
                return;
            }

            Social.localUser.Authenticate(success =>
            {
                if (success)
                    Social.ShowLeaderboardUI();
            });
        }
    }
}

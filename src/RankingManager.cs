/*
 * Posts three player statistics to leaderboards through ApplicationLogic.PostToLeaderBoard, one
 * method per board, each with a null callback.
 */
using UnityEngine;

public class RankingManager : Beltelio.Singleton<RankingManager>
{
    /// <summary>
    /// Both vs-world and vs-friend results send high scores to this board.
    /// </summary>
    public const string HIGH_SCORE_RANKING_ID = "YOUR_HIGH_SCORE_LEADERBOARD_ID";
    public const string TOTAL_WORLD_WIN_ID = "YOUR_TOTAL_WORLD_WIN_LEADERBOARD_ID";
    public const string HIGH_WORLD_COST_ID = "YOUR_HIGH_WORLD_CONT_LEADERBOARD_ID";

    public void UpdateHighScore(int score)
    {
        ApplicationLogic.Instance.PostToLeaderBoard(HIGH_SCORE_RANKING_ID, score, null);
    }

    public void UpdateTotalWorldWin(int wins)
    {
        ApplicationLogic.Instance.PostToLeaderBoard(TOTAL_WORLD_WIN_ID, wins, null);
    }

    public void UpdateHighWorldCont(int streakWins)
    {
        ApplicationLogic.Instance.PostToLeaderBoard(HIGH_WORLD_COST_ID, streakWins, null);
    }
}

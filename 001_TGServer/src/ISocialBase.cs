/*
 * The game's view of a social platform (SocialPlayformGPGS implements it for Google Play Games): sign-in,
 * achievements, leaderboard scores and the platform's own screens.
 */
using UnityEngine.SocialPlatforms;

public interface ISocialBase
{
    ISocialBase Activate();
    void Login(System.Action<bool> callback, bool isSilentLogin = false);
    void Logout();
    void LoadAchievements(System.Action<IAchievement[]> callback);
    void LoadMoreScores(object token, int rowCount, System.Action<SPLeaderboardScoreData> callback);
    void LoadScore(string leaderboardID, SPStartPosition start, int rowCount, UserScope collection, TimeScope timespan,
        System.Action<SPLeaderboardScoreData> onLoadComplete, int centerRank = 1);
    void ReportProgress(string achievementID, double progress, System.Action<bool> callback);
    void ReportScore(long score, string board, string metadata, System.Action<bool> callback);
    void ShowAchievements();
    void ShowLeaderboard();
    void ShowLeaderboard(string leaderboardID);
}

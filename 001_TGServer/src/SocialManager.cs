/*
 * The game's one entry to the social platform, Google Play Games through SocialPlayformGPGS. Init activates it;
 * each sign-in that succeeds runs OnLoginSuccess. Scores go to two leaderboards: 1 total kills, 2 kills in one
 * game. Before Init (channels without Google Play) every call does nothing, and LoginCheck answers false.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager
{
    static SocialManager instance;
    public static SocialManager Instance
    {
        get
        {
            if (instance == null)
                instance = new SocialManager();
            return instance;
        }
    }

    ISocialBase platform;
    public System.Action OnLoginSuccess;

    public void Init()
    {
        platform = new SocialPlayformGPGS().Activate();
    }

    public void Login()
    {
        Login(null);
    }

    void Login(System.Action<bool> callback)
    {
        if (platform == null)
        {
            if (callback != null)
                callback(false);
            return;
        }
        platform.Login((result) =>
        {
            if (result && OnLoginSuccess != null)
                OnLoginSuccess();
            if (callback != null)
                callback(result);
        });
    }

    /// <summary>
    /// Answers true at once when signed in; otherwise signs in first and answers with the result.
    /// </summary>
    public void LoginCheck(System.Action<bool> callback)
    {
        if (platform != null && Social.localUser.authenticated)
            callback(true);
        else
            Login(callback);
    }

    public void LoadAchievements(System.Action<IAchievement[]> callback)
    {
        if (platform != null)
            platform.LoadAchievements(callback);
    }

    public void ReportLeaderBoard(long score, string board, string metadata)
    {
        if (platform != null)
            platform.ReportScore(score, board, metadata, null);
    }

    public void ShowLeaderboardUI()
    {
        if (platform != null)
            platform.ShowLeaderboard();
    }

    public void ShowAchievementsUI()
    {
        if (platform != null)
            platform.ShowAchievements();
    }

    public static string GetLeaderBoardID(int index)
    {
        return "YOUR_LEADERBOARD_ID_" + index;
    }
}

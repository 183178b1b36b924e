/*
 * Adapts the Google Play Games plugin to the game's ISocialBase interface, so the rest of the game
 * can sign in, report progress and scores, and read leaderboards without touching plugin types.
 * Activate must run first, because it makes Play Games the active Unity social platform, and the
 * casts in Login and Logout depend on that. Leaderboard reads run in two asynchronous stages:
 * first the score page, then the player profiles for its user IDs. The game's callback fires only
 * after both stages and receives SPLeaderboardScoreData and SPScore copies of the plugin data.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class SocialPlayformGPGS : ISocialBase
{
    public SocialPlayformGPGS() { }

    /// <summary>
    /// Builds a default client configuration, initializes the plugin with it and makes Play Games
    /// the active social platform; returns this so construction and activation can be chained.
    /// </summary>
    public ISocialBase Activate()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        GooglePlayGames.PlayGamesPlatform.Activate();

        return this;
    }

    /// <summary>
    /// Social.localUser is a PlayGamesLocalUser only after Activate has run. The isSilentLogin flag
    /// goes straight to the plugin, and with a null callback the result is ignored.
    /// </summary>
    public void Login(System.Action<bool> callback, bool isSilentLogin = false)
    {
        (Social.localUser as GooglePlayGames.PlayGamesLocalUser).Authenticate((success) =>
        {
            if (callback != null)
                callback(success);
        }, isSilentLogin);

    }

    /// <summary>
    /// Like Login, this works only once Activate has made Play Games the active platform.
    /// </summary>
    public void Logout()
    {
        (Social.Active as PlayGamesPlatform).SignOut();
    }

    /// <summary>
    /// With a null callback no request is made at all.
    /// </summary>
    public void LoadAchievements(System.Action<IAchievement[]> callback)
    {
        if (callback != null)
            GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements(callback);
    }

    /// <summary>
    /// Fetches the page before or after an earlier result, using the PrevPageToken or NextPageToken
    /// from an SPLeaderboardScoreData. A null callback or token skips the request, and the callback
    /// is then never called.
    /// </summary>
    public void LoadMoreScores(object token, int rowCount, System.Action<SPLeaderboardScoreData> callback)
    {
        if (callback != null && token != null)
        {
            // The token is cast with as, so an object of any other type reaches the plugin as
            // null.
            GooglePlayGames.PlayGamesPlatform.Instance.LoadMoreScores(
                token as GooglePlayGames.BasicApi.ScorePageToken,
                rowCount,
                (data) =>
                {

                    string result = "Leaderboard data valid: " + data.Valid;
                    result += "\n approx:" + data.ApproximateCount + " have " + data.Scores.Length;
                    Debug.Log(result);
                    // Copies the page header fields; the page tokens are passed through so the
                    // caller can ask for the next page with LoadMoreScores.
                    SPLeaderboardScoreData scoreData = new SPLeaderboardScoreData();
                    scoreData.Valid = data.Valid;
                    scoreData.ApproximateCount = data.ApproximateCount;
                    scoreData.Id = data.Id;
                    scoreData.Title = data.Title;
                    scoreData.PlayerScore = data.PlayerScore;
                    scoreData.PrevPageToken = data.PrevPageToken;
                    scoreData.NextPageToken = data.NextPageToken;

                    int userCount = data.Scores.Length;
                    // Only a valid, non-empty page triggers the second request for player
                    // profiles. Otherwise the callback fires at once with an empty Scores array,
                    // never null.
                    if (scoreData.Valid && userCount > 0)
                    {
                        scoreData.Scores = new SPScore[userCount];

                        string[] userIDs = new string[userCount];
                        for (int i = 0; i < userCount; i++)
                        {
                            userIDs[i] = data.Scores[i].userID;
                        }
                        // 유저 정보 불러오기가 끝나면 점수 보드의 로드 콜백을 출력해 준다.
                        GooglePlayGames.PlayGamesPlatform.Instance.LoadUsers(userIDs, (users) =>
                        {
                            // Names are paired with scores by array index, so each user's place in
                            // the LoadUsers result is taken to match its ID's place in userIDs.
                            for(int i = 0; i < userCount; i++)
                            {
                                scoreData.Scores[i] = ScoreToSPScore(data.Scores[i]);
                                scoreData.Scores[i].userName = users[i].userName;
                            }
                            if (callback != null)
                                callback(scoreData);
                        });
                    }
                    else
                    {
                        // no data
                        scoreData.Scores = new SPScore[0];

                        if (callback != null)
                            callback(scoreData);
                    }


                }
                );
        }
    }

    /// <summary>
    /// 리더보드로부터 점수 정보 읽어오기.
    /// </summary>
    public void LoadScore(string leaderboardID, SPStartPosition start, int rowCount
        , UnityEngine.SocialPlatforms.UserScope collection
        , UnityEngine.SocialPlatforms.TimeScope timespan
        , System.Action<SPLeaderboardScoreData> onLoadComplete , int centerRank = 1) 
    {
        // Requests a page of scores starting from the top or around the player, then resolves
        // player names in the same two stages as LoadMoreScores. A null onLoadComplete skips the
        // request.
        if (onLoadComplete != null)
        {
            // start is cast by its number, so SPStartPosition values must line up with the
            // plugin's LeaderboardStart. Unity's UserScope and TimeScope values are shifted up by
            // one to fit the plugin's numbering, so 0 becomes 1.
            GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(leaderboardID
                , (LeaderboardStart)((int)start)
                , rowCount, (LeaderboardCollection)((int)collection + 1)
                , (LeaderboardTimeSpan)((int)timespan + 1)
                ,
                (data) =>
                {
                    string result = "Leaderboard data valid: " + data.Valid;
                    result += "\n approx:" + data.ApproximateCount + " have " + data.Scores.Length;
                    Debug.Log(result);
                    SPLeaderboardScoreData scoreData = new SPLeaderboardScoreData();
                    scoreData.Valid = data.Valid;
                    scoreData.ApproximateCount = data.ApproximateCount;
                    scoreData.Id = data.Id;
                    scoreData.Title = data.Title;
                    scoreData.PlayerScore = data.PlayerScore;
                    scoreData.PrevPageToken = data.PrevPageToken;
                    scoreData.NextPageToken = data.NextPageToken;

                    int userCount = data.Scores.Length;
                    if (scoreData.Valid && userCount > 0)
                    {
                        scoreData.Scores = new SPScore[userCount];

                        string[] userIDs = new string[userCount];
                        for (int i = 0; i < userCount; i++)
                        {
                            userIDs[i] = data.Scores[i].userID;
                        }
                        // 유저 정보 불러오기가 끝나면 점수 보드의 로드 콜백을 출력해 준다.
                        GooglePlayGames.PlayGamesPlatform.Instance.LoadUsers(userIDs, (users) =>
                        {
                            for (int i = 0; i < userCount; i++)
                            {
                                scoreData.Scores[i] = ScoreToSPScore(data.Scores[i]);
                                scoreData.Scores[i].userName = users[i].userName;
                            }
                            if (onLoadComplete != null)
                                onLoadComplete(scoreData);
                        });
                    }
                    else
                    {
                        // no data
                        scoreData.Scores = new SPScore[0];
                        if (onLoadComplete != null)
                            onLoadComplete(scoreData);
                    }

                });
        }
    }

    /// <summary>
    /// Both report calls pass their arguments through unchanged and hand the plugin's success flag
    /// to the callback.
    /// </summary>
    public void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementID, progress, callback);
    }

    public void ReportScore(long score, string board, string metadata, System.Action<bool> callback)
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, board, metadata, callback);
    }

    /// <summary>
    /// The Show methods open the plugin's built-in screens; the overload that takes an ID opens
    /// that single leaderboard.
    /// </summary>
    public void ShowAchievements()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void ShowLeaderboard()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    public void ShowLeaderboard(string leaderboardID)
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
    }

    /// <summary>
    /// Copies a plugin score into the game's SPScore and leaves userName for the caller to fill
    /// from LoadUsers. metadata is read from the plugin's PlayGamesScore type, so every score
    /// passed here has to be one.
    /// </summary>
    private SPScore ScoreToSPScore(IScore score)
    {
        var spscore = new SPScore();
        spscore.date = score.date;
        spscore.formattedValue = score.formattedValue;
        spscore.leaderboardID = score.leaderboardID;
        spscore.rank = score.rank;
        spscore.userID = score.userID;
        spscore.value = score.value;
        spscore.metadata = (score as PlayGamesScore).metaData;
        return spscore;
    }
}

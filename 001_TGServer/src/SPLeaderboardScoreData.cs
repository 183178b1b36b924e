/*
 * One page of a leaderboard as the game sees it; the page tokens are the platform's own, handed back to
 * ISocialBase.LoadMoreScores.
 */
using UnityEngine.SocialPlatforms;

public class SPLeaderboardScoreData
{
    public bool Valid;
    public ulong ApproximateCount;
    public string Id;
    public string Title;
    public IScore PlayerScore;
    public object PrevPageToken;
    public object NextPageToken;
    public SPScore[] Scores;
}

/*
 * Where a leaderboard page starts; the numbers are those of Google Play Games' LeaderboardStart.
 */
public enum SPStartPosition
{
    TopScores = 1,
    PlayerCentered = 2
}

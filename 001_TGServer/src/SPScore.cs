/*
 * One leaderboard entry as the game sees it, with the player's name and the metadata stored with the score.
 */
using System;

public class SPScore
{
    public DateTime date;
    public string formattedValue;
    public string leaderboardID;
    public int rank;
    public string userID;
    public string userName;
    public long value;
    public string metadata;
}

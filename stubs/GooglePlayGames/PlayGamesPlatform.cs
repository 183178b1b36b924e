// Stands in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi) as SocialPlayformGPGS uses
// it: sign-in as a local user; the player's achievements and best scores kept in memory; callbacks on the main
// thread on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }
	public enum LeaderboardCollection { Public = 1, Social = 2 }
	public enum LeaderboardTimeSpan { Daily = 1, Weekly = 2, AllTime = 3 }

	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			/// <summary>
			/// Builds a configuration with no settings at all, whereas the plugin's builder carries
			/// options the game chooses, such as enabling saved games.
			/// </summary>
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}

	public class ScorePageToken
	{
		internal string board;
		internal int from;
	}

	public class LeaderboardScoreData
	{
		public bool Valid;
		public ulong ApproximateCount;
		public string Id, Title;
		public IScore PlayerScore;
		public ScorePageToken PrevPageToken, NextPageToken;
		public IScore[] Scores;
	}
}

namespace GooglePlayGames
{
	public class PlayGamesUserProfile : IUserProfile
	{
		public string userName { get; internal set; }
		public string id { get; internal set; }
		public bool isFriend { get { return false; } }
		public UserState state { get { return UserState.Online; } }
		public Texture2D image { get { return null; } }
	}

	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
	{
		public bool authenticated { get; internal set; }
		public bool underage { get { return false; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public void Authenticate(Action<bool> callback) { PlayGamesPlatform.Instance.Authenticate(this, callback); }
		public void Authenticate(Action<bool> callback, bool silent) { Authenticate(callback); }
		public void Authenticate(Action<bool, string> callback) { PlayGamesPlatform.Instance.Authenticate(this, callback); }
		public void LoadFriends(Action<bool> callback) { PlayGamesPlatform.Instance.LoadFriends(this, callback); }
	}

	public class PlayGamesAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100; } }
		public bool hidden { get { return false; } }
		public DateTime lastReportedDate { get; internal set; }
		public void ReportProgress(Action<bool> callback) { PlayGamesPlatform.Instance.ReportProgress(id, percentCompleted, callback); }
	}

	public class PlayGamesScore : IScore
	{
		public string leaderboardID { get; set; }
		public long value { get; set; }
		public DateTime date { get; internal set; }
		public string formattedValue { get { return value.ToString(); } }
		public string userID { get; internal set; }
		public int rank { get; internal set; }
		public string metaData { get; internal set; }
		public void ReportScore(Action<bool> callback) { PlayGamesPlatform.Instance.ReportScore(value, leaderboardID, metaData, callback); }
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		/// <summary>
		/// Setting this changes nothing here, while the plugin turns its debug logging on with it.
		/// </summary>
		public static bool DebugLogEnabled;
		static PlayGamesPlatform s_Instance;
		public static PlayGamesPlatform Instance { get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); } }

		/// <summary>
		/// Every run signs in as this one fixed player, where the plugin reports the signed-in
		/// Google account.
		/// </summary>
		readonly PlayGamesLocalUser m_User = new PlayGamesLocalUser { id = "g01", userName = "Player" };
		readonly Dictionary<string, PlayGamesAchievement> m_Achievements = new Dictionary<string, PlayGamesAchievement>();
		readonly Dictionary<string, PlayGamesScore> m_Best = new Dictionary<string, PlayGamesScore>();

		/// <summary>
		/// The configuration is ignored here; the plugin keeps it for the client it creates.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { if (s_Instance == null) s_Instance = new PlayGamesPlatform(); }
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

		static void Later<T>(Action<T> callback, T value) { if (callback != null) EngineLoop.Post(() => callback(value)); }

		public ILocalUser localUser { get { return m_User; } }
		/// <summary>
		/// Sign-in always succeeds without contacting any service, unlike the plugin, which can
		/// report failure or cancellation.
		/// </summary>
		public void Authenticate(ILocalUser user, Action<bool> callback) { m_User.authenticated = true; Later(callback, true); }
		public void Authenticate(ILocalUser user, Action<bool, string> callback) { Authenticate(user, ok => callback?.Invoke(ok, null)); }
		public void SignOut() { m_User.authenticated = false; }
		public void LoadFriends(ILocalUser user, Action<bool> callback) { Later(callback, m_User.authenticated); }

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Later(callback, userIDs.Select(i => i == m_User.id ? m_User : new PlayGamesUserProfile { id = i, userName = i }).ToArray<IUserProfile>());
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			PlayGamesAchievement a;
			if (m_User.authenticated)
			{
				if (!m_Achievements.TryGetValue(achievementID, out a)) m_Achievements[achievementID] = a = new PlayGamesAchievement { id = achievementID };
				a.percentCompleted = Math.Max(a.percentCompleted, progress);
				a.lastReportedDate = DateTime.Now;
			}
			Later(callback, m_User.authenticated);
		}

		/// <summary>
		/// Always hands back no descriptions, whereas the plugin loads them from Play Games
		/// services.
		/// </summary>
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Later(callback, new IAchievementDescription[0]); }
		public void LoadAchievements(Action<IAchievement[]> callback) { Later(callback, m_Achievements.Values.ToArray<IAchievement>()); }
		public IAchievement CreateAchievement() { return new PlayGamesAchievement(); }

		public void ReportScore(long score, string board, Action<bool> callback) { ReportScore(score, board, null, callback); }
		public void ReportScore(long score, string board, string metadata, Action<bool> callback)
		{
			PlayGamesScore best;
			if (m_User.authenticated && (!m_Best.TryGetValue(board, out best) || score > best.value))
				m_Best[board] = new PlayGamesScore { leaderboardID = board, value = score, date = DateTime.Now, userID = m_User.id, rank = 1, metaData = metadata };
			Later(callback, m_User.authenticated);
		}

		IScore[] Scores(string board)
		{
			PlayGamesScore best;
			return m_User.authenticated && m_Best.TryGetValue(board, out best) ? new IScore[] { best } : new IScore[0];
		}

		LeaderboardScoreData Page(string board, int from, int rowCount)
		{
			IScore[] all = Scores(board);
			return new LeaderboardScoreData { Valid = m_User.authenticated, Id = board, Title = board, ApproximateCount = (ulong)all.Length,
				PlayerScore = all.FirstOrDefault(), Scores = all.Skip(from).Take(rowCount).ToArray(),
				PrevPageToken = new ScorePageToken { board = board, from = Math.Max(0, from - rowCount) },
				NextPageToken = new ScorePageToken { board = board, from = from + rowCount } };
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback) { Later(callback, Scores(leaderboardID)); }
		/// <summary>
		/// Start, collection and time span are ignored, so each call gets the page from the first
		/// row; the plugin queries the board with them.
		/// </summary>
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
			LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) { Later(callback, Page(leaderboardId, 0, rowCount)); }
		public void LoadMoreScores(ScorePageToken token, int rowCount, Action<LeaderboardScoreData> callback) { Later(callback, Page(token.board, token.from, rowCount)); }

		// the game reads boards through LoadScores above, not through ILeaderboard objects
		public ILeaderboard CreateLeaderboard() { throw new NotSupportedException(); }
		/// <summary>
		/// Reports failure without loading anything, while the plugin fills the board's scores.
		/// </summary>
		public void LoadScores(ILeaderboard board, Action<bool> callback) { Later(callback, false); }
		public bool GetLoading(ILeaderboard board) { return false; }

		/// <summary>
		/// Only logs, where the plugin opens its native achievements screen.
		/// </summary>
		public void ShowAchievementsUI() { Debug.Log("PlayGames: achievements UI"); }
		public void ShowLeaderboardUI() { Debug.Log("PlayGames: leaderboard UI"); }
		public void ShowLeaderboardUI(string leaderboardId) { Debug.Log("PlayGames: leaderboard UI " + leaderboardId); }
	}
}

// Stand-in for UnityEngine (not the engine): Social and the UnityEngine.SocialPlatforms interfaces (Unity's
// signatures, so a platform such as Google Play Games can be made Social.Active). The default platform is a local
// one as Unity's own: a local user that signs in at once, achievements and scores kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Social.Active makes a Local platform on first use. Its user, achievements and scores live in
	/// that one instance, and reports made before Authenticate fail with false.
	/// </summary>
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
	public enum UserScope { Global, FriendsOnly }
	public enum TimeScope { Today, Week, AllTime }

	public struct Range
	{
		public int from, count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
		Texture2D image { get; }
		string achievedDescription { get; }
		string unachievedDescription { get; }
		bool hidden { get; }
		int points { get; }
	}

	public interface IScore
	{
		void ReportScore(Action<bool> callback);
		string leaderboardID { get; set; }
		long value { get; set; }
		DateTime date { get; }
		string formattedValue { get; }
		string userID { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		void SetUserFilter(string[] userIDs);
		void LoadScores(Action<bool> callback);
		bool loading { get; }
		string id { get; set; }
		UserScope userScope { get; set; }
		Range range { get; set; }
		TimeScope timeScope { get; set; }
		IScore localUserScore { get; }
		uint maxRange { get; }
		IScore[] scores { get; }
		string title { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}

	// Unity's local platform, in memory
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string userName { get { return "Local User"; } }
			public string id { get { return "0"; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return UserState.Online; } }
			public Texture2D image { get { return null; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public bool authenticated { get; internal set; }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { Social.Active.Authenticate(this, callback); }
			public void Authenticate(Action<bool, string> callback) { Social.Active.Authenticate(this, callback); }
			public void LoadFriends(Action<bool> callback) { Social.Active.LoadFriends(this, callback); }
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100; } }
			public bool hidden { get { return false; } }
			public DateTime lastReportedDate { get; internal set; }
			public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
		}

		class Score : IScore
		{
			public string leaderboardID { get; set; }
			public long value { get; set; }
			public DateTime date { get; internal set; }
			public string formattedValue { get { return value.ToString(); } }
			public string userID { get; internal set; }
			public int rank { get; internal set; }
			public void ReportScore(Action<bool> callback) { Social.ReportScore(value, leaderboardID, callback); }
		}

		class Board : ILeaderboard
		{
			/// <summary>
			/// The filter is dropped, and LoadScores ignores range, userScope and timeScope as
			/// well, returning every score on the board, where Unity's leaderboards narrow their
			/// scores by these settings.
			/// </summary>
			public void SetUserFilter(string[] userIDs) { }
			public void LoadScores(Action<bool> callback) { Social.Active.LoadScores(this, callback); }
			public bool loading { get { return false; } }
			public string id { get; set; }
			public UserScope userScope { get; set; }
			public Range range { get; set; }
			public TimeScope timeScope { get; set; }
			public IScore localUserScore { get; internal set; }
			public uint maxRange { get { return (uint)scores.Length; } }
			public IScore[] scores { get; internal set; } = new IScore[0];
			public string title { get { return id; } }
		}

		readonly User m_User = new User();
		readonly Dictionary<string, Achievement> m_Achievements = new Dictionary<string, Achievement>();
		readonly List<Score> m_Scores = new List<Score>();

		public ILocalUser localUser { get { return m_User; } }
		public void Authenticate(ILocalUser user, Action<bool> callback) { m_User.authenticated = true; callback?.Invoke(true); }
		public void Authenticate(ILocalUser user, Action<bool, string> callback) { m_User.authenticated = true; callback?.Invoke(true, null); }
		public void LoadFriends(ILocalUser user, Action<bool> callback) { callback?.Invoke(m_User.authenticated); }
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(userIDs.Where(i => i == m_User.id).Select(i => (IUserProfile)m_User).ToArray()); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!m_User.authenticated) { callback?.Invoke(false); return; }
			Achievement a;
			if (!m_Achievements.TryGetValue(achievementID, out a)) m_Achievements[achievementID] = a = new Achievement { id = achievementID };
			a.percentCompleted = Math.Max(a.percentCompleted, progress);
			a.lastReportedDate = DateTime.Now;
			callback?.Invoke(true);
		}
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(m_Achievements.Values.ToArray()); }
		public IAchievement CreateAchievement() { return new Achievement(); }
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!m_User.authenticated) { callback?.Invoke(false); return; }
			m_Scores.Add(new Score { leaderboardID = board, value = score, date = DateTime.Now, userID = m_User.id });
			callback?.Invoke(true);
		}
		IScore[] Ranked(string board)
		{
			var l = m_Scores.Where(s => s.leaderboardID == board).OrderByDescending(s => s.value).ToArray();
			for (int i = 0; i < l.Length; i++) l[i].rank = i + 1;
			return l;
		}
		public void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(Ranked(leaderboardID)); }
		public ILeaderboard CreateLeaderboard() { return new Board(); }
		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			var b = (Board)board;
			b.scores = Ranked(b.id);
			b.localUserScore = b.scores.FirstOrDefault(s => s.userID == m_User.id);
			callback?.Invoke(true);
		}
		public bool GetLoading(ILeaderboard board) { return false; }
		public void ShowAchievementsUI() { Debug.Log("Social: achievements UI"); }
		public void ShowLeaderboardUI() { Debug.Log("Social: leaderboard UI"); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_Active;
		static Social() { EngineLoop.OnReset += () => s_Active = null; }
		public static ISocialPlatform Active { get { return s_Active ?? (s_Active = new Local()); } set { s_Active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
		public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
		public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

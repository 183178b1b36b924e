/*
 * Declares the shapes of a pending server request and of the server's ranking and friend-score
 * replies. Their fields are public and the reply types are marked serializable, so a serializer
 * can fill them by field name.
 */
using System;
using System.Collections;

public class RequestData
{
	/// <summary>
	/// A request pairs its ID and API name with a Hashtable payload and a callback that receives
	/// the reply as a string.
	/// </summary>
	public string reqID;
	public string api;
	public Hashtable data;
	public System.Action<string> onComplete;
}


// 서버 랭킹 데이터
[System.Serializable]
public struct RANKLISTDATA
{
	/// <summary>
	/// STATUS flags the reply, and the payload sits under RESDATA.
	/// </summary>
	public bool STATUS;
	public RESDATA_RANK RESDATA;

	[System.Serializable]
	public struct RESDATA_ITEM
	{
		public string muid;
		public UInt32 nation;
		public string platform;
		public string nickname;
		public Int32 todayscore;
		public Int32 bestscore;
		public Int32 lastscore;
		public string gamedate;
		public string updatedate;
		public string createdate;
		public string userkey;            //페북키
		public string userdata;
		public string imgurl;
	};

	[System.Serializable]
	public struct RESDATA_MYITEM
	{
		public float percentage;        // 유저백분율
		/// <summary>
		/// These scores arrive as strings, unlike the Int32 scores of the ranking items.
		/// </summary>
		public string mybestscore;
		public string myrankscore;
	};

	[System.Serializable]
	public struct USERDAYRANK
	{
		public string gamedate;        // 일자
		public string muid;
		public string nickname;
		public UInt32 nation;
		public Int32 todayscore;
		public int tankskin;
	}

	[System.Serializable]
	public class RESDATA_GIFT
	{
		public string seq;            // 선물번호
		public string name;            // 선물명
		public Int32 count;            // 선물갯수
	}

	[System.Serializable]
	public struct RESDATA_RANK
	{
		/// <summary>
		/// Holds the daily ranking, the overall ranking, the caller's own rank and record, and any
		/// gifts.
		/// </summary>
		public USERDAYRANK[] USERDAYRANK;
		public RESDATA_ITEM[] USERRANK;
		public RESDATA_MYITEM MYRANK;
		public RESDATA_ITEM MYINFO;
		public RESDATA_GIFT[] gift;
	};
};



// 서버 친구 스코어 데이터
[System.Serializable]
public class FRIENDSCOREDATA
{

	public bool STATUS;
	public string CODE;
	public FRIEND_RANK RESDATA;

	[System.Serializable]
	public class FRIEND_ITEM
	{
		public string muid;
		public string userkey;
		public string nickname;
		/// <summary>
		/// Friend best scores are strings, unlike bestscore in the ranking items.
		/// </summary>
		public string bestscore;
		public string picture_url;
	};

	[System.Serializable]
	public class FRIEND_RANK
	{
		public FRIEND_ITEM[] friends;

	};

};

/*
 * Reply of the CN friend APIs: the player's friends ("F"), requests to answer ("A") and requests sent ("W").
 */
using System;

[Serializable]
public class FRIENDRANKDATA
{
	public bool STATUS;
	public FRIEND_LIST RESDATA;

	[Serializable]
	public struct FRIENDITEM
	{
		public string friend_uid;
		public string nickname;
		public string imgurl;
		public string bestscore;
		public string friend_agree_state;
	}

	[Serializable]
	public class FRIEND_LIST
	{
		public FRIENDITEM[] friends;
	}
}

/*
 * Reply of CNFriendSearch: the players found by id.
 */
using System;

[Serializable]
public class FRIENDSEARCHDATA
{
	public bool STATUS;
	public FRIEND_FOUND RESDATA;

	[Serializable]
	public class FRIEND_FOUND
	{
		public RANKLISTDATA.RESDATA_ITEM[] friend;
	}
}

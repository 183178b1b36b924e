/*
 * Serializable mirror of a social profile reply: the player's id, name and picture, plus friends,
 * each with an id, name and picture url. FindPicture and FindName scan a friend array in order and
 * return the first match's url or name, or null when no id matches. The array passed in must not
 * be null, because foreach over a null array throws.
 */
using System;
using UnityEngine;

[Serializable]
public struct FacebookInfo
{
	[Serializable]
	public struct FBPlayer
	{
		public string id;

		public string name;

		public FacebookInfo.FBPicture picture;
	}

	[Serializable]
	public struct FBFriends
	{
		public FacebookInfo.FBPlayer[] data;
	}

	[Serializable]
	public struct FBPicture
	{
		public FacebookInfo.FBPictureData data;
	}

	[Serializable]
	public struct FBPictureData
	{
		public bool is_silhouette;

		public string url;
	}

	public string id;

	public string name;

	public FacebookInfo.FBPicture picture;

	public FacebookInfo.FBFriends friends;

	public static string FindPicture(string id, FacebookInfo.FBPlayer[] data)
	{
		foreach (FacebookInfo.FBPlayer player in data)
		{
			if (player.id == id)
			{
				return player.picture.data.url;
			}
		}
		return null;
	}

	public static string FindName(string id, FacebookInfo.FBPlayer[] data)
	{
		foreach (FacebookInfo.FBPlayer player in data)
		{
			if (player.id == id)
			{
				return player.name;
			}
		}
		return null;
	}
}

/*
 * Holds a player's saved login profile: identity fields plus a list of ItemKV entries that back
 * currency, skin, flags and match statistics. Each typed property looks up its entry by id through
 * GetItem with setDefault true. A missing entry is created on first use with count 0 and value
 * "0", so even reading a property can grow the list. Integer and bool properties live in count,
 * BestKillRatio in valueFloat, and TotalServerRank in value. The item list must already be
 * non-null, since GetItem returns null without it and the properties then dereference that null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LoginInfo
{
	public string userid;

	public string username;

	public string usersnsid;

	public string user_sgkey;

	public string headimageurl;

	public AlvaraPlatformType platform;

	public string lastNickName;

	/// <summary>
	/// Keyed by each entry's id, and every item-based property reads and writes this list.
	/// </summary>
	public List<ItemKV> item;

	public bool isBind;

	public long updateDate;

	public string UserSNSid
	{
		get
		{
			return this.usersnsid;
		}
		set
		{
			this.usersnsid = value;
		}
	}

	public long UpdateDate
	{
		get
		{
			return this.updateDate;
		}
		set
		{
			this.updateDate = value;
		}
	}

	public string Userid
	{
		get
		{
			return this.userid;
		}
		set
		{
			this.userid = value;
		}
	}

	public string Username
	{
		get
		{
			return this.username;
		}
		set
		{
			this.username = value;
		}
	}

	public string User_sgkey
	{
		get
		{
			return this.user_sgkey;
		}
		set
		{
			this.user_sgkey = value;
		}
	}

	public string Headimageurl
	{
		get
		{
			return this.headimageurl;
		}
		set
		{
			this.headimageurl = value;
		}
	}

	public AlvaraPlatformType Platform
	{
		get
		{
			return this.platform;
		}
		set
		{
			this.platform = value;
		}
	}

	public bool IsBind
	{
		get
		{
			return this.isBind;
		}
		set
		{
			this.isBind = value;
		}
	}

	public string LastNickName
	{
		get
		{
			return this.lastNickName;
		}
		set
		{
			this.lastNickName = value;
		}
	}

	public long Gold
	{
		get
		{
			ItemKV gold = this.GetItem("gold", true);
			return gold.count;
		}
		set
		{
			ItemKV gold = this.GetItem("gold", true);
			// Negative amounts clamp to zero; for example, setting Gold to -50 stores 0, and Gem
			// behaves the same way.
			if (value < 0L)
			{
				gold.count = 0L;
			}
			else
			{
				gold.count = value;
			}
		}
	}

	public long Gem
	{
		get
		{
			ItemKV gem = this.GetItem("gem", true);
			return gem.count;
		}
		set
		{
			ItemKV gem = this.GetItem("gem", true);
			if (value < 0L)
			{
				gem.count = 0L;
			}
			else
			{
				gem.count = value;
			}
		}
	}

	public int SelectedSkin
	{
		get
		{
			ItemKV item = this.GetItem("selectedSkin", true);
			// Stored as a long, and the cast to int keeps only the low 32 bits.
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("selectedSkin", true);
			item.count = value;
		}
	}

	public int LastFlag
	{
		get
		{
			ItemKV item = this.GetItem("lastFlag", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("lastFlag", true);
			item.count = value;
		}
	}

	public bool IsOfflineID
	{
		get
		{
			ItemKV item = this.GetItem("IsOfflineID", true);
			// Only a stored count of exactly 1 reads as true; any other number reads as false.
			return item.count == 1L;
		}
		set
		{
			ItemKV item = this.GetItem("IsOfflineID", true);
			item.count = ((!value) ? 0L : 1L);
		}
	}

	public int PlayCount
	{
		get
		{
			ItemKV item = this.GetItem("PlayCount", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("PlayCount", true);
			item.count = value;
		}
	}

	public int BestLevel
	{
		get
		{
			ItemKV item = this.GetItem("BestLevel", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("BestLevel", true);
			item.count = value;
		}
	}

	public int BestKill
	{
		get
		{
			ItemKV item = this.GetItem("BestKill", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("BestKill", true);
			item.count = value;
		}
	}

	public float BestKillRatio
	{
		get
		{
			ItemKV item = this.GetItem("BestKillRatio", true);
			// The ratio is kept in valueFloat, so this entry's count stays 0.
			return item.valueFloat;
		}
		set
		{
			ItemKV item = this.GetItem("BestKillRatio", true);
			item.valueFloat = value;
		}
	}

	public string TotalServerRank
	{
		get
		{
			// The rank is kept as text, and a newly created entry reads "0".
			ItemKV item = this.GetItem("TotalServerRank", true);
			return item.value;
		}
		set
		{
			ItemKV item = this.GetItem("TotalServerRank", true);
			item.value = value;
		}
	}

	public int LastLevel
	{
		get
		{
			ItemKV item = this.GetItem("LastLevel", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("LastLevel", true);
			item.count = value;
		}
	}

	public int LastKill
	{
		get
		{
			ItemKV item = this.GetItem("LastKill", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("LastKill", true);
			item.count = value;
		}
	}

	public int TotalKill
	{
		get
		{
			ItemKV item = this.GetItem("TotalKill", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("TotalKill", true);
			item.count = value;
		}
	}

	public int TotalRepairItem
	{
		get
		{
			ItemKV item = this.GetItem("TotalRepairItem", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("TotalRepairItem", true);
			item.count = value;
		}
	}

	public int TotalChangeItem
	{
		get
		{
			ItemKV item = this.GetItem("TotalChangeItem", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("TotalChangeItem", true);
			item.count = value;
		}
	}

	public int TotalMineDeath
	{
		get
		{
			ItemKV item = this.GetItem("TotalMineDeath", true);
			return (int)item.count;
		}
		set
		{
			ItemKV item = this.GetItem("TotalMineDeath", true);
			item.count = value;
		}
	}

	/// <summary>
	/// Appends without checking for an existing id, so adding one id twice leaves duplicates, and
	/// GetItem then returns the first of them.
	/// </summary>
	public ItemKV AddItem(string id, string type, string value, long count)
	{
		ItemKV entry = new ItemKV
		{
			id = id,
			type = type,
			value = value,
			count = count
		};
		this.item.Add(entry);
		return entry;
	}

	public ItemKV GetItem(string id, bool setDefault = false)
	{
		if (this.item != null)
		{
			// List.Find returns the first entry with a matching id, or null.
			ItemKV entry = this.item.Find((ItemKV i) => i.id == id);
			if (entry == null && setDefault)
			{
				// A default entry uses the id as both id and type, with value "0" and count 0.
				return this.AddItem(id, id, "0", 0L);
			}
			return entry;
		}
		return null;
	}

	public void RemoveItem(string id)
	{
		if (this.item != null)
		{
			// Removes every entry with this id, duplicates included, and the next property access
			// recreates it at zero.
			this.item.RemoveAll((ItemKV p) => p.id == id);
		}
	}

	/// <summary>
	/// An auto-property rather than a field, and not stored in the item list.
	/// </summary>
	public bool isCreated { get; set; }
}

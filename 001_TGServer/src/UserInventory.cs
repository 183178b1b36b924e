/*
 * Owned items and achievements, kept as entries of the saved login info.
 */
public static class UserInventory
{
	public static bool HasItem(string id)
	{
		return UserData.LastLoginInfo.GetItem(id) != null;
	}

	public static void SetItem(string id, string value)
	{
		ItemKV item = UserData.LastLoginInfo.GetItem(id);
		if (item == null)
		{
			UserData.LastLoginInfo.AddItem(id, "inventory", value, 1L);
		}
		else
		{
			item.value = value;
		}
		UserData.SaveLoginData();
	}

	public static void RemoveItem(string id)
	{
		UserData.LastLoginInfo.RemoveItem(id);
		UserData.SaveLoginData();
	}
}

// Stands in for the maker's store-rating helper (Lorvoro.Utils.OpenRating): no store here, so it logs the request.
using UnityEngine;

namespace Lorvoro
{
	public static class Utils
	{
		public static void OpenRating(string packageName)
		{
			Debug.Log("OpenRating: " + packageName);
		}
	}
}

/*
 * Serializable shop entry made only of string fields; price is stored as a string, not a number.
 */
using System;
using TGDataCommon;

namespace TGDataCommon
{
	[System.Serializable]
	public class ShopData
	{
		public string id;
		public string item_name;
		public string item_type;
		public string data_id;
		public string price;
		public string google_iap_id;
		public string apple_iap_id;
		public string onestore_iap_id;
	}
}

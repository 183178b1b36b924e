/*
 * Sends encrypted JSON requests to a game server API and reports purchases and user actions to an
 * analytics plugin. Callers fill a RequestData with an API path, a Hashtable payload and a
 * completion callback, then hand it to the lazily created singleton, whose queue runs requests one
 * at a time through the RequestCo coroutine; the static Request method sends without queueing.
 * Each payload is JSON-encoded, AES-encrypted with a fixed key and an all-zero IV, Base64-encoded
 * and POSTed, and replies are decoded in reverse. Any transport or decode failure reaches
 * onComplete as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityHTTP;

public class APIManager : MonoBehaviour
{
	private static APIManager _instance;
	/// <summary>
	/// The first access creates a host GameObject named "_APIManager" so that queued coroutines
	/// have a MonoBehaviour to run on. A new one is also made once Unity's bool check reports the
	/// old one destroyed.
	/// </summary>
	public static APIManager instance
	{
		get
		{
			if (!_instance)
			{
				var managerObject = new GameObject("_APIManager");
				_instance = managerObject.AddComponent<APIManager>();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Static rather than const, so it can be reassigned at runtime. URLs are built as APIURI +
	/// APIROOT + api + API_FORMAT; for API_UserRank the path is "/api3/UserRank".
	/// </summary>
	public static string APIURI = "http://api.example";
	public const string APIROOT = "/api3/";
	public const string API_FORMAT = "";
    
	public const string API_CashProductBuy							= "CashProductBuy/payment2";
	public const string API_UserRank						 		= "UserRank";
	public const string API_UserSet							 		= "UserSet2";
	public const string API_UserFriendsRank		    		 		= "UserFriendsRank";

	public const string API_UserAction							 	= "UserAction";
	
	public const string API_CNFriendSearch						 	= "CNFriendSearch";
	public const string API_CNFriendSet							 	= "CNFriendSet";
	public const string API_CNFriendAgree						 	= "CNFriendAgree";
	public const string API_CNFriendDelete						 	= "CNFriendDelete";
	public const string API_CNUserFriendReques		    		 	= "CNUserFriendReques";
	public const string API_CNUserFriendRank		    		 	= "CNUserFriendRank";
	
	// Exception handler
	public static Action exceptionHandler;
	public Queue<RequestData> requestQueue = new Queue<RequestData>();
	/// <summary>
	/// Counts requests enqueued but not yet finished, including the one in flight. While a request
	/// runs it is one higher than requestQueue.Count.
	/// </summary>
	private int requestQueueCount = 0;
	
	/// <summary>
	/// Drains the queue one request at a time. Each request's coroutine must finish before the next
	/// is dequeued.
	/// </summary>
	IEnumerator QueueCheck() {
		Debug.Log("Request Queue Start");
		while (requestQueueCount > 0) {
			Debug.Log("Request Queue Process : " + requestQueueCount);
			
			RequestData req = requestQueue.Dequeue();			
			yield return StartCoroutine(RequestCo(req.api, req.data, req.onComplete));

			// The decrement happens only after the request completes, so AddRequestQueue keeps
			// seeing a count above zero and does not start a second worker.
			requestQueueCount--;
		}
		Debug.Log("Request Queue Complete");
	}
	
	public void AddRequestQueue(RequestData req){
		requestQueue.Enqueue(req);
		requestQueueCount++;
		
		// Only the add that raises the count from 0 to 1 starts a worker. For three adds in one
		// frame the counts go 1, 2, 3, and the single QueueCheck loops three times.
		if (requestQueueCount == 1) {
			StartCoroutine(QueueCheck());
		}
	}
	
	public static void Request(string api, Hashtable data, Action<string> onComplete)
	{	
		// These flags are static on UnityHTTP.Request, so each call here or in RequestCo resets
		// them for every request.
		UnityHTTP.Request.LogAllRequests = false;
		UnityHTTP.Request.VerboseLogging = false;

		string jsonData = JSON.JsonEncode(data);
		string encData = AES_encrypt(jsonData, "AES_KEY_PLACEHOLDER_32_BYTES_XXX");
		// The body is the Base64 text of the ciphertext, sent as UTF-8 bytes.
		byte[] dataByte = Encoding.UTF8.GetBytes(encData);

		UnityHTTP.Request request = new UnityHTTP.Request("post", APIURI + APIROOT + api + API_FORMAT, dataByte);		
		request.AddHeader("Content-Type", "application/jsonwenee");
		
		request.Send(
			(r) => {
				if (r.exception != null)
				{
					Debug.Log(r.exception);
					if (exceptionHandler != null) exceptionHandler();
					if (onComplete != null) onComplete(null);
				}
				else
				{
					string response = null;
					// A malformed Base64 string or bad padding is swallowed. The finally block
					// still calls onComplete exactly once, with null in that case.
					try
					{
						response = AES_decrypt(r.response.Text, "AES_KEY_PLACEHOLDER_32_BYTES_XXX");
					}
					catch
					{
						response = null;
					}
					finally
					{
						if (onComplete != null) onComplete(response);
					}
				}
			}
		);
	}
	
	/// <summary>
	/// Polls isDone once per frame and calls onUpdate on each poll. A caller can yield on this
	/// coroutine to wait for the reply, as QueueCheck does.
	/// </summary>
	public static IEnumerator RequestCo(string api, Hashtable data, Action<string> onComplete, Action onUpdate = null)
	{	
		UnityHTTP.Request.LogAllRequests = true;
		UnityHTTP.Request.VerboseLogging = true;

		string jsonData = JSON.JsonEncode(data);
		string encData = AES_encrypt(jsonData, "AES_KEY_PLACEHOLDER_32_BYTES_XXX");
		byte[] dataByte = Encoding.UTF8.GetBytes(encData);

		UnityHTTP.Request request = new UnityHTTP.Request("post", APIURI + APIROOT + api + API_FORMAT, dataByte);		
		request.AddHeader("Content-Type", "application/jsonwenee");
		 
		request.Send(null);

		while (!request.isDone)
		{
			if( onUpdate != null)
				onUpdate();
			yield return null;
		}

		if (request.exception != null)
		{
			Debug.Log(request.exception);
			Debug.Log(request.exception.GetType());
			if (exceptionHandler != null) exceptionHandler();
			if (onComplete != null) onComplete(null);
		}
		else
		{
			string response = null;
			try
			{
				response = AES_decrypt(request.response.Text, "AES_KEY_PLACEHOLDER_32_BYTES_XXX");
			}
			catch
			{
				response = null;
			}
			finally
			{
				if (onComplete != null) onComplete(response);
			}
		}
	}
	
	/// <summary>
	/// Uses the same cipher settings as the string overload but skips the UTF-8 and Base64
	/// conversions. The key's UTF-8 bytes must be 16, 24 or 32 long, or assigning Key throws.
	/// </summary>
	public static byte[] AES_encrypt(byte[] Input, string key)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.KeySize = 256;
		aes.BlockSize = 128;
		aes.Mode = System.Security.Cryptography.CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = new byte[16];
 
		ICryptoTransform AESEncrypt = aes.CreateEncryptor(aes.Key, aes.IV);
		byte[] buffer = null;
		using (MemoryStream ms = new MemoryStream())
		{
			// Disposing the CryptoStream flushes the final padded block. Reading ms before this
			// using ends would miss it.
			using (CryptoStream cs = new CryptoStream(ms, AESEncrypt, CryptoStreamMode.Write))
			{
				byte[] xXml = (Input);
				cs.Write(xXml, 0, xXml.Length);
			}
			buffer = ms.ToArray();
		}
		return buffer;
	}
 
	/// <summary>
	/// Undoes AES_encrypt(byte[]) only when given the same key and the zero IV.
	/// </summary>
	public static byte[] AES_decrypt(byte[] Input, string key)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.KeySize = 256;
		aes.BlockSize = 128;
		aes.Mode = System.Security.Cryptography.CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = new byte[16];
 
 
		var decrypt = aes.CreateDecryptor();
		byte[] buffer = null;
		using (MemoryStream ms = new MemoryStream())
		{
			using (CryptoStream cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Write))
			{
				byte[] xXml = (Input);
				cs.Write(xXml, 0, xXml.Length);
			}
			buffer = ms.ToArray();
		}
		return buffer;

	}
	
	/// <summary>
	/// Converts UTF-8 text to ciphertext to Base64. PKCS7 always adds padding, so 5 input bytes
	/// become 16 cipher bytes and 24 Base64 characters, while 16 input bytes become 32.
	/// </summary>
	public static string AES_encrypt(string Input, string key)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.KeySize = 256;
		aes.BlockSize = 128;
		aes.Mode = System.Security.Cryptography.CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = new byte[16];
 
		ICryptoTransform AESEncrypt = aes.CreateEncryptor(aes.Key, aes.IV);
		byte[] buffer = null;
		using (MemoryStream ms = new MemoryStream())
		{
			using (CryptoStream cs = new CryptoStream(ms, AESEncrypt, CryptoStreamMode.Write))
			{
				byte[] xXml = Encoding.UTF8.GetBytes(Input);
				cs.Write(xXml, 0, xXml.Length);
			}
			buffer = ms.ToArray();
		}
		string Output = Convert.ToBase64String(buffer); 
		return Output;	
	}
 
	/// <summary>
	/// Throws FormatException for non-Base64 input and CryptographicException for a wrong key or
	/// bad padding. Request and RequestCo catch both.
	/// </summary>
	public static string AES_decrypt(string Input, string key)
	{
		RijndaelManaged aes = new RijndaelManaged();
		aes.KeySize = 256;
		aes.BlockSize = 128;
		aes.Mode = System.Security.Cryptography.CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.IV = new byte[16];
 
 
		var decrypt = aes.CreateDecryptor();
		byte[] buffer = null;
		using (MemoryStream ms = new MemoryStream())
		{
			using (CryptoStream cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Write))
			{
				byte[] xXml = Convert.FromBase64String(Input);
				cs.Write(xXml, 0, xXml.Length);
			}
			buffer = ms.ToArray();
		}
		string Output = Encoding.UTF8.GetString(buffer);
		return Output;
	}

	/// <summary>
	/// Editors on macOS and Windows map to "EDITOR". Any other player, such as a desktop standalone
	/// build, maps to "ETC".
	/// </summary>
	public static string GetPlatform() {
		string platform;
		if (Application.platform == RuntimePlatform.Android) {
			platform = "AND";
		}else if (Application.platform == RuntimePlatform.IPhonePlayer){
			platform = "IOS";
		}else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			platform = "EDITOR";
		}else {
			platform = "ETC";
		}

		return platform;
	}

	public static string GetMarketDiv() {
		string marketDiv;
		if (Application.platform == RuntimePlatform.Android) {
			// On Android, channel "zw001" reports "googleplay"; any other channel id is passed
			// through as the market name.
			if(FrontEnd.CHANNELOPTIONS.sZYID == "zw001") {
				marketDiv = "googleplay";
			} else {
				marketDiv = FrontEnd.CHANNELOPTIONS.sZYID;
			}
		}else if (Application.platform == RuntimePlatform.IPhonePlayer){
			marketDiv = "applestore";
		}else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			marketDiv = "editor";
		}else {
			marketDiv = "unknown";
		}
		
		return marketDiv;
	}

	public static void ProductBuy(string orderId, string itemId, string buyType, string price, string currency, string gem = "", string payload = null){
		// A local-clock time formatted with the current culture.
		string time = DateTime.Now.ToString ();
		string productId = itemId;
		// buyState and marketPayNo are always sent empty.
		string buyState = string.Empty;
		string marketPayNo = string.Empty;
		string marketDiv = GetMarketDiv ();
		string platform = GetPlatform ();
		
		RequestData req = new RequestData();
		req.api = APIManager.API_CashProductBuy;
		req.data = new Hashtable();
		req.data.Add("user_uid", UserData.LastLoginInfo.userid);
		req.data.Add("buytype", buyType);
		// marketDiv is sent under both bundleid and market_div, and productId under both
		// market_productid and product_uid.
		req.data.Add("bundleid", marketDiv);
		req.data.Add("market_div", marketDiv);
		req.data.Add("market_payno", marketPayNo);
		req.data.Add("market_orderno", orderId);
		req.data.Add("market_time", time);
		req.data.Add("market_state", buyState);
		req.data.Add("market_productid", productId);
		req.data.Add("platform", platform);
		req.data.Add("gem", gem);
		req.data.Add("version", Application.version);
		req.data.Add("price", price);
		req.data.Add("currency", currency);
		req.data.Add("product_uid",productId);
		if (string.IsNullOrEmpty(payload) == false) {
			req.data.Add("pay_data",payload);
		}
		
		req.data.Add("OS", SystemInfo.operatingSystem);
		
		// The server's reply is only logged; a null result is not acted on.
		req.onComplete = (r) => {
			Debug.Log(r);
		};

		APIManager.instance.AddRequestQueue(req);

		// Purchases on channel "zw001" are not tracked. TDTrackEvent repeats this check.
		if (FrontEnd.CHANNELOPTIONS.sZYID != "zw001") {
			TDTrackEvent("ProductBuy", "productId = " + productId, req.data);
		}
	}

	public static void TDTrackEvent(string eventId, string eventLabel, Hashtable parameters) {
		Dictionary<String,object> paramDic = new Dictionary<String,object>();
		
		IDictionaryEnumerator enumeratorData = parameters.GetEnumerator ();
		while (enumeratorData.MoveNext()){
			// A non-string key would become null and make Add throw. Every caller here passes
			// string keys.
			paramDic.Add (enumeratorData.Key as string, enumeratorData.Value);
		}

		TDTrackEvent (eventId, eventLabel, paramDic);
	}

	public static void TDTrackEvent(string eventId, string eventLabel, Dictionary<String,object> parameters) {
		if (FrontEnd.CHANNELOPTIONS.sZYID != "zw001") {
			TalkingDataPlugin.TrackEventWithParameters(eventId, eventLabel, parameters);
		}
	}

	public static void EventUpdate (string actiontype, string actionname, string actionvalue){
		string marketDiv = GetMarketDiv ();
		string platform = GetPlatform ();
		RequestData req = new RequestData();
		string uuid = SystemInfo.deviceUniqueIdentifier;
		// The device identifier is used as muid until a logged-in user id exists.
		if(UserData.LastLoginInfo.userid!= null)
		{
			uuid = UserData.LastLoginInfo.userid;
		}
		req.api = APIManager.API_UserAction;
		req.data = new Hashtable();
		req.data.Add("muid", uuid);
		req.data.Add("actiontype", actiontype);
		req.data.Add("actionname", actionname);
		req.data.Add("actionvalue", actionvalue);
		req.data.Add("actionos", SystemInfo.operatingSystem);
		req.data.Add("market_div", marketDiv);
		req.data.Add("platform", platform);
		req.data.Add("version", Application.version);
		
		req.onComplete = (r) => {
			Debug.Log(r);
		};
		
		APIManager.instance.AddRequestQueue(req);
		
		// Called for every channel; the overload taking a Dictionary filters out "zw001".
		TDTrackEvent (actiontype, actionname + " = " + actionvalue, req.data);
	}
}

// Stands in for the game's HTTP API and the coupon service, on 127.0.0.1 only.
// API: POST /api3/<api>, body and reply = Base64(AES-256-CBC, PKCS7, zero IV, APIManager's key) of JSON,
// for UserRank, UserSet2, UserFriendsRank, CashProductBuy/payment2, UserAction and the CN friend APIs.
// Coupons: POST /newCdkey/is_open_cdkey.php and /newCdkey/exchange.php (form fields, MD5 sign).
// Users, saves, scores, daily champions, friends, requests, gifts and coupons live in memory.
// The client reaches it through TG_HOST_REDIRECT (api.example, gameapi.example, cdkey.alvara.cn,
// cdkey.coupon-service.example). Run: GameApi <port> [CODE=gold:diamonds ...] [gift:<muid>=gold|gem:<count> ...]
// (port also from TG_API_PORT); in-process: GameApiServer.Start(port) / Stop().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameApi
{
	public static class GameApiServer
	{
		const string AesKey = "AES_KEY_PLACEHOLDER_32_BYTES_XXX";
		public static string CouponSignKey = "YOUR_SIGN_KEY";
		public static bool CouponOpen = true;

		class User
		{
			public string muid, userkey = "", platform = "", nickname = "", imgurl = "", userdata = "", gamedate = "", updatedate = "", createdate = "";
			public int nation, tankskin, todayscore, bestscore, lastscore;
		}

		static readonly object sync = new object();
		static Dictionary<string, User> users = new Dictionary<string, User>();
		static SortedDictionary<string, Dictionary<string, object>> dayChampions = new SortedDictionary<string, Dictionary<string, object>>();
		static HashSet<(string, string)> friends = new HashSet<(string, string)>();
		static HashSet<(string, string)> requests = new HashSet<(string, string)>();
		static Dictionary<string, List<(string name, int count)>> gifts = new Dictionary<string, List<(string, int)>>();
		static Dictionary<string, (int gold, int diamonds)> coupons = new Dictionary<string, (int, int)>();
		static HashSet<(string, string)> usedCoupons = new HashSet<(string, string)>();
		static int giftSeq;
		static TcpListener listener;

		public static int Main(string[] args)
		{
			string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TG_API_PORT");
			int port = Start(string.IsNullOrEmpty(p) ? 0 : int.Parse(p));
			foreach (string a in args.Skip(1))
			{
				string[] kv = a.Split('=', ':');
				if (a.StartsWith("gift:") && kv.Length == 4)
					AddGift(kv[1], kv[2], int.Parse(kv[3]));
				else if (kv.Length == 3)
					AddCoupon(kv[0], int.Parse(kv[1]), int.Parse(kv[2]));
			}
			Console.WriteLine("GameApi listening on 127.0.0.1:" + port);
			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			Stop();
			return 0;
		}

		// Starts listening (port 0 picks a free one) and returns the port.
		public static int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			TcpListener l = listener;
			Task.Run(() => AcceptLoop(l));
			return ((IPEndPoint)l.LocalEndpoint).Port;
		}

		// Stops listening and forgets everything stored.
		public static void Stop()
		{
			if (listener != null) listener.Stop();
			listener = null;
			lock (sync)
			{
				users.Clear(); dayChampions.Clear(); friends.Clear(); requests.Clear();
				gifts.Clear(); coupons.Clear(); usedCoupons.Clear();
			}
		}

		// A gift ("gold" or "gem") the next UserRank of that user hands out, once.
		public static void AddGift(string muid, string name, int count)
		{
			lock (sync)
			{
				if (!gifts.ContainsKey(muid)) gifts[muid] = new List<(string, int)>();
				gifts[muid].Add((name, count));
			}
		}

		// A coupon code each user can redeem once.
		public static void AddCoupon(string code, int gold, int diamonds)
		{
			lock (sync) coupons[code] = (gold, diamonds);
		}

		static async Task AcceptLoop(TcpListener l)
		{
			while (true)
			{
				TcpClient client;
				try { client = await l.AcceptTcpClientAsync(); }
				catch { return; }
				_ = Task.Run(() => Serve(client));
			}
		}

		static void Serve(TcpClient client)
		{
			// Each connection carries one request. The reply goes out with Connection: close and
			// the client is then disposed, unlike an HTTP/1.1 server that keeps connections open
			// for more requests.
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					string head = ReadLine(stream);
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
					{
						int c = line.IndexOf(':');
						if (c > 0) headers[line.Substring(0, c).Trim()] = line.Substring(c + 1).Trim();
					}
					byte[] body = ReadBody(stream, headers);
					string path = head.Split(' ')[1];
					if (path.Contains("://")) path = new Uri(path).AbsolutePath;
					path = path.Split('?')[0];

					string reply;
					int status = 200;
					if (path.StartsWith("/api3/"))
					{
						string json = Decrypt(Encoding.UTF8.GetString(body));
						Console.WriteLine("[GameApi] " + path + " " + json);
						using (JsonDocument doc = JsonDocument.Parse(json))
						{
							string answer;
							lock (sync) answer = Api(path.Substring(6), doc.RootElement);
							reply = Encrypt(answer);
						}
					}
					else if (path.EndsWith("/is_open_cdkey.php"))
						reply = Json(new { errno = "0", errmsg = "", isOpen = CouponOpen ? "1" : "0" });
					else if (path.EndsWith("/exchange.php"))
					{
						var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
						lock (sync) reply = Exchange(form["alvara_key"], form["cdkey"], form["alvara_uid"], form["sign"]);
					}
					else
					{
						status = 404;
						reply = "not found";
					}
					Write(stream, status, reply);
				}
				catch (Exception e)
				{
					Console.WriteLine("[GameApi] " + e.Message);
					// Any failure while reading or answering, such as bad Base64, a padding error
					// or malformed JSON, ends in a plain-text 400 rather than an encrypted API
					// reply.
					try { Write(stream, 400, "bad request"); } catch { }
				}
			}
		}

		static string ReadLine(Stream s)
		{
			var b = new List<byte>();
			int c;
			while ((c = s.ReadByte()) >= 0 && c != '\n') b.Add((byte)c);
			return Encoding.ASCII.GetString(b.ToArray()).TrimEnd('\r');
		}

		static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
		{
			string v;
			var body = new MemoryStream();
			if (headers.TryGetValue("Transfer-Encoding", out v) && v.Contains("chunked"))
			{
				// Chunk sizes are read as hex with any ';' extension dropped. After the zero-size
				// chunk only one more line is read, so trailer fields are not parsed.
				for (int n; (n = Convert.ToInt32(ReadLine(s).Split(';')[0], 16)) > 0; ReadLine(s))
					body.Write(ReadExactly(s, n));
				ReadLine(s);
			}
			else if (headers.TryGetValue("Content-Length", out v))
				body.Write(ReadExactly(s, int.Parse(v)));
			return body.ToArray();
		}

		static byte[] ReadExactly(Stream s, int n)
		{
			var buf = new byte[n];
			s.ReadExactly(buf, 0, n);
			return buf;
		}

		static void Write(Stream s, int status, string text)
		{
			byte[] body = Encoding.UTF8.GetBytes(text);
			// Every status other than 200 goes out with the reason phrase Error, whatever the
			// code.
			string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Error") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
				+ body.Length + "\r\nConnection: close\r\n\r\n";
			s.Write(Encoding.ASCII.GetBytes(head));
			s.Write(body);
			s.Flush();
		}

		static Aes NewAes()
		{
			Aes aes = Aes.Create();
			aes.Key = Encoding.UTF8.GetBytes(AesKey);
			aes.IV = new byte[16];
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			return aes;
		}

		public static string Encrypt(string text)
		{
			using (Aes aes = NewAes())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		public static string Decrypt(string base64)
		{
			using (Aes aes = NewAes())
			{
				byte[] data = Convert.FromBase64String(base64.Trim());
				return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
			}
		}

		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static string Json(object o) { return JsonSerializer.Serialize(o, jsonOptions); }

		static string Str(JsonElement e, string name)
		{
			JsonElement v;
			if (!e.TryGetProperty(name, out v) || v.ValueKind == JsonValueKind.Null) return "";
			return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
		}

		static int Int(JsonElement e, string name)
		{
			int n;
			return int.TryParse(Str(e, name), out n) ? n : 0;
		}

		static string[] List(JsonElement e, string name)
		{
			JsonElement v;
			if (!e.TryGetProperty(name, out v) || v.ValueKind != JsonValueKind.Array) return new string[0];
			return v.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.String ? x.GetString() : x.GetRawText()).ToArray();
		}

		static string Today() { return DateTime.Now.ToString("yyyyMMdd"); }

		static string Api(string api, JsonElement q)
		{
			string muid = Str(q, "muid");
			switch (api)
			{
				case "UserRank":
					return UserRank(muid);
				case "UserSet2":
					UserSet(q, muid);
					break;
				case "UserFriendsRank":
					string[] fuids = List(q, "fuids");
					var found = users.Values.Where(u => u.userkey != "" && fuids.Contains(u.userkey)).OrderByDescending(u => u.bestscore)
						.Select(u => new { u.muid, u.userkey, u.nickname, bestscore = u.bestscore.ToString(), picture_url = u.imgurl });
					return Json(new { STATUS = true, CODE = "", RESDATA = new { friends = found } });
				case "CashProductBuy/payment2":
					Console.WriteLine("[GameApi] purchase " + Str(q, "user_uid") + " " + Str(q, "buytype") + " " + Str(q, "market_productid") + " " + Str(q, "price"));
					break;
				case "UserAction":
					Console.WriteLine("[GameApi] action " + muid + " " + Str(q, "actiontype") + " " + Str(q, "actionname") + " " + Str(q, "actionvalue"));
					break;
				case "CNFriendSearch":
					User f;
					var list = users.TryGetValue(Str(q, "friend_uid"), out f) ? new[] { Item(f) } : new object[0];
					return Json(new { STATUS = true, RESDATA = new { friend = list } });
				case "CNFriendSet":
					foreach (string t in List(q, "friends"))
					{
						if (t == muid || !users.ContainsKey(t) || friends.Contains((muid, t))) continue;
						if (requests.Remove((t, muid))) MakeFriends(muid, t);
						else requests.Add((muid, t));
					}
					return FriendList(muid);
				case "CNFriendAgree":
					foreach (string t in List(q, "friends"))
						if (requests.Remove((t, muid))) MakeFriends(muid, t);
					return FriendList(muid);
				case "CNFriendDelete":
					foreach (string t in List(q, "friends"))
					{
						friends.Remove((muid, t)); friends.Remove((t, muid));
						requests.Remove((muid, t)); requests.Remove((t, muid));
					}
					return FriendList(muid);
				case "CNUserFriendRank":
					return FriendList(muid);
				default:
					return Json(new { STATUS = false });
			}
			return Json(new { STATUS = true });
		}

		static void UserSet(JsonElement q, string muid)
		{
			if (muid == "") return;
			User u;
			string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			if (!users.TryGetValue(muid, out u)) users[muid] = u = new User { muid = muid, createdate = now };
			u.userkey = Str(q, "userkey"); u.platform = Str(q, "platform"); u.nickname = Str(q, "nickname");
			u.imgurl = Str(q, "imgurl"); u.userdata = Str(q, "userdata"); u.nation = Int(q, "nation");
			u.tankskin = Int(q, "tankskin"); u.updatedate = now;

			int score = Int(q, "todayscore");
			string today = Today();
			u.todayscore = u.gamedate == today ? Math.Max(u.todayscore, score) : score;
			u.gamedate = today;
			u.lastscore = score;
			u.bestscore = Math.Max(u.bestscore, score);

			Dictionary<string, object> best;
			if (!dayChampions.TryGetValue(today, out best) || (string)best["muid"] == muid || (int)best["todayscore"] < u.todayscore)
				dayChampions[today] = new Dictionary<string, object> { { "gamedate", today }, { "muid", muid }, { "nickname", u.nickname },
					{ "nation", u.nation }, { "todayscore", u.todayscore }, { "tankskin", u.tankskin } };
		}

		static object Item(User u)
		{
			return new { u.muid, u.nation, u.platform, u.nickname, u.todayscore, u.bestscore, u.lastscore, u.gamedate,
				u.updatedate, u.createdate, u.userkey, u.userdata, u.imgurl };
		}

		static string UserRank(string muid)
		{
			User me;
			users.TryGetValue(muid, out me);
			string today = Today();
			object myRank = new { percentage = 0f, mybestscore = "0", myrankscore = "10001" };
			if (me != null)
			{
				int rank = 1 + users.Values.Count(u => u.bestscore > me.bestscore);
				myRank = new { percentage = rank * 100f / users.Count, mybestscore = me.bestscore.ToString(), myrankscore = rank.ToString() };
			}
			List<(string name, int count)> mine;
			var gift = new List<object>();
			if (gifts.TryGetValue(muid, out mine))
			{
				foreach (var g in mine) gift.Add(new { seq = (++giftSeq).ToString(), g.name, g.count });
				gifts.Remove(muid);
			}
			return Json(new
			{
				STATUS = true,
				RESDATA = new
				{
					USERDAYRANK = dayChampions.Values.Reverse().Take(30),
					USERRANK = users.Values.Where(u => u.gamedate == today).OrderByDescending(u => u.todayscore).Take(100).Select(Item),
					MYRANK = myRank,
					MYINFO = me != null ? Item(me) : new { muid = "" },
					gift
				}
			});
		}

		static void MakeFriends(string a, string b)
		{
			friends.Add((a, b));
			friends.Add((b, a));
			requests.Remove((a, b));
		}

		// "F" friend, "A" a request to answer, "W" a request sent.
		static string FriendList(string muid)
		{
			var list = friends.Where(p => p.Item1 == muid).Select(p => (uid: p.Item2, state: "F"))
				.Concat(requests.Where(p => p.Item2 == muid).Select(p => (uid: p.Item1, state: "A")))
				.Concat(requests.Where(p => p.Item1 == muid).Select(p => (uid: p.Item2, state: "W")))
				.Select(x =>
				{
					User u;
					users.TryGetValue(x.uid, out u);
					return new { friend_uid = x.uid, nickname = u != null ? u.nickname : x.uid, imgurl = u != null ? u.imgurl : "",
						bestscore = u != null ? u.bestscore : 0, friend_agree_state = x.state };
				})
				.OrderByDescending(x => x.bestscore)
				.Select(x => new { x.friend_uid, x.nickname, x.imgurl, bestscore = x.bestscore.ToString(), x.friend_agree_state });
			return Json(new { STATUS = true, RESDATA = new { friends = list } });
		}

		static string Md5(string text)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text))).ToLower();
		}

		static string Exchange(string key, string code, string uid, string sign)
		{
			(int gold, int diamonds) c;
			if (sign != Md5(key + code + uid + CouponSignKey))
				return Json(new { errno = "2", errmsg = "sign error" });
			if (code == null || !coupons.TryGetValue(code, out c))
				return Json(new { errno = "1", errmsg = "invalid code" });
			if (!usedCoupons.Add((code, uid)))
				return Json(new { errno = "3", errmsg = "code already used" });
			var data = new List<object>();
			if (c.gold > 0) data.Add(new { name = "gold", count = c.gold });
			if (c.diamonds > 0) data.Add(new { name = "diamonds", count = c.diamonds });
			return Json(new { errno = "0", errmsg = "", code, sign = Md5(code + CouponSignKey), data });
		}
	}
}

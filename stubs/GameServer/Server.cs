// Stand-in for the game's server: the web API on 127.0.0.1 (POST /game, /openid, /order and GET /gamedata),
// its state in memory and, when a file is given, in that JSON file (loaded at start, saved after each change).
global using J = System.Collections.Generic.Dictionary<string, object>;
global using A = System.Collections.Generic.List<object>;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace GameServer
{
	public partial class Server
	{
		// error codes of the answers (positive: the client resets to Login; negative: the message's own meaning)
		public const int NoSession = 8001, BadRequest = 3001, DataCheck = 3903, NoGem = -2, NoUnion = -3, NotFound = -1;

		static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Converters = { new DoubleText() } };
		static readonly J sDefaults = new J
		{
			{ "data_version", 1 }, { "latest_version", "1.0.0" }, { "download_url", "http://127.0.0.1/download" }, { "min_version", 0 },
			{ "servers", new A { new J { { "server_id", 1 }, { "name", "Server#1" } } } },
			{ "start_gold", 1000 }, { "start_oil", 1000 }, { "start_gem", 500 }, { "capacity", 50 }, { "bag_step", 10 },
			{ "iron", "3010001" }, { "enhance_time", 86400 },
			{ "gifts", new J { { "4010001", new J { { "loot", new A { new J { { "item_code", "1010011" }, { "rate", 60 } }, new J { { "item_code", "1020011" }, { "rate", 30 } }, new J { { "item_code", "2010001" }, { "rate", 10 } } } } } } } },
			{ "speedup_gem", 12 }, { "speedup_time", 7200 }, { "shield_after_attack", 43200 }, { "attack_time", 180 },
			{ "sp_energy", 10 }, { "sp_interval", 1800 },
			{ "union_max", 50 }, { "union_max_level", 10 },
			{ "union_shop", new J { { "6054", new J { { "num", 5 } } } } },
			{ "cw_war", new A { 43200, 86400 } }, { "cw2_war", new A { 43200, 86400 } }, { "cw2_hp", 10000 },
			{ "shop", new J { { "9501", new J { { "items", new A { new J { { "item_code", "2010001" } } } } } } } },
			{ "riddles", new J { { "1", new J { { "question", "What has keys but opens no locks?" }, { "answers", new A { "A door", "A piano", "A map", "A river" } }, { "answer", "2" }, { "event_score", 10 }, { "items", new A { new J { { "item_code", "1010001" } } } } } },
				{ "2", new J { { "question", "What gets wetter the more it dries?" }, { "answer", "towel" }, { "event_score", 10 } } } } },
		};

		readonly Dictionary<string, Func<J, J, J>> m_Api = new Dictionary<string, Func<J, J, J>>();
		readonly HashSet<string> m_Open = new HashSet<string>();
		readonly Dictionary<string, KeyValuePair<long, J>> m_LastAnswer = new Dictionary<string, KeyValuePair<long, J>>();
		readonly string m_Path;
		readonly J m_State;
		string m_Saved;
		HttpListener m_Listener;
		Thread m_Thread;

		public int Port { get; private set; }

		public Server(string statePath = null)
		{
			m_Path = statePath;
			m_State = statePath != null && File.Exists(statePath) ? (J)Plain(JsonDocument.Parse(File.ReadAllText(statePath)).RootElement) : new J();
			m_Saved = Json(m_State);
			AddLogin();
			AddBase();
			AddArmy();
			AddItems();
			AddUnion();
			AddSocial();
			AddEvents();
			AddCityWar();
		}

		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_Listener.Start();
			m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			m_Thread.Start();
			StartChat(port + 1);
		}

		// sets the "config" value of key to the given JSON (null: back to the default)
		public void Configure(string key, string json)
		{
			lock (m_State)
				if (json == null)
					Root("config").Remove(key);
				else
					Root("config")[key] = Plain(JsonDocument.Parse(json).RootElement);
		}

		public void Stop()
		{
			if (m_Listener == null)
				return;
			m_Listener.Close();
			m_Thread.Join();
			StopChat();
			m_Listener = null;
		}

		// a change to a player's state (tests and operators); uid: the player's id
		public void Change(string uid, Action<J> change)
		{
			lock (m_State)
				change(Player(uid));
		}

		// a list the operators keep: "news" (the system news), "reports" (the players' feedback, answered in its "deal_result")
		public A Board(string key)
		{
			lock (m_State)
				return RootA(key);
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext c;
				try
				{
					c = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					byte[] answer;
					lock (m_State)
						answer = Handle(c.Request);
					if (answer == null)
						c.Response.StatusCode = 404;
					else
						c.Response.OutputStream.Write(answer, 0, answer.Length);
					Save();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					c.Response.StatusCode = 500;
				}
				c.Response.Close();
			}
		}

		byte[] Handle(HttpListenerRequest r)
		{
			Stream body = r.InputStream;
			if (r.Headers["Content-Encoding"] == "gzip")
				body = new GZipStream(body, CompressionMode.Decompress);
			string text = new StreamReader(body, Encoding.UTF8).ReadToEnd();
			switch (r.Url.AbsolutePath.TrimEnd('/'))
			{
				case "/game":
					return Encoding.UTF8.GetBytes(Json(Game(text)));
				case "/openid":
					return Encoding.UTF8.GetBytes(OpenId(HttpUtility.ParseQueryString(text)));
				case "/order":
					return Encoding.UTF8.GetBytes(Order(HttpUtility.ParseQueryString(text)));
				case "/order/callback":
					return Encoding.UTF8.GetBytes(OrderPaid(HttpUtility.ParseQueryString(text)));
				case "/gamedata":
					return GameData();
			}
			return null;
		}

		J Game(string text)
		{
			J q;
			try
			{
				q = (J)Plain(JsonDocument.Parse(text).RootElement);
			}
			catch (Exception)
			{
				return Err(BadRequest);
			}
			string name = S(q, "api_name");
			Func<J, J, J> handler;
			if (!m_Api.TryGetValue(name, out handler))
				return Err(BadRequest);
			J p = Session(q);
			if (p == null && !m_Open.Contains(name))
				return Err(NoSession);
			long seq = L(q, "_seq");
			string session = S(q, "_uid") + ":" + S(q, "_ts");
			KeyValuePair<long, J> last;
			if (p != null && seq > 0 && m_LastAnswer.TryGetValue(session, out last) && last.Key == seq)
				return last.Value;
			J answer;
			try
			{
				answer = handler(q, p);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(name + ": " + e);
				answer = Err(DataCheck);
			}
			if (p != null && seq > 0)
				m_LastAnswer[session] = new KeyValuePair<long, J>(seq, answer);
			return answer;
		}

		// the player of the login session named by "_uid" (the "u" of the login answer) and "_ts" (its "t")
		J Session(J q)
		{
			J p = Player(S(Root("users"), S(q, "_uid")));
			return p != null && L(p, "t") == L(q, "_ts") ? p : null;
		}

		void Save()
		{
			if (m_Path == null)
				return;
			string text = Json(m_State);
			if (text == m_Saved)
				return;
			File.WriteAllText(m_Path, text);
			m_Saved = text;
		}

		// POST /openid: platform=gameupdate -> "latest##downloadUrl[##oldest version that may skip it, or s[##note]]"; platform=360&qhat=<token> -> {"id": passport id of the token}
		string OpenId(System.Collections.Specialized.NameValueCollection f)
		{
			switch (f["platform"])
			{
				case "gameupdate":
					return CfgS("latest_version") + "##" + CfgS("download_url") + (Cfg("skip_version") is string skip ? "##" + skip + (Cfg("update_note") is string note ? "##" + note : "") : "");
				case "360":
					if (string.IsNullOrEmpty(f["qhat"]))
						return "error";
					J passports = Root("passports");
					if (!passports.ContainsKey(f["qhat"]))
						passports[f["qhat"]] = NewId();
					return Json(new J { { "id", passports[f["qhat"]] } });
			}
			return "error";
		}

		// POST /order: the payment order is recorded unpaid (nothing is credited); the answer is the amount to pay
		string Order(System.Collections.Specialized.NameValueCollection f)
		{
			A orders = RootA("orders");
			if (string.IsNullOrEmpty(f["transaction_id"]) || Player(f["uid"]) == null || orders.Any(o => S((J)o, "transaction_id") == f["transaction_id"]))
				return "error";
			J order = new J { { "status", "unpaid" }, { "ts", Now } };
			foreach (string k in new[] { "site_id", "package_id", "uid", "amount", "paid_amount", "transaction_id" })
				order[k] = f[k];
			orders.Add(order);
			return f["paid_amount"];
		}

		// POST /order/callback (the payment platform): the unpaid order orderId paid in full (amount in cents) credits its package's gems (m_In of ShopItems' m_Treasure), and the
		// player's chat session hears SC_PAY_COMPLETE
		string OrderPaid(System.Collections.Specialized.NameValueCollection f)
		{
			J order = RootA("orders").Cast<J>().FirstOrDefault(o => S(o, "transaction_id") == f["orderId"] && S(o, "status") == "unpaid");
			J p = order == null ? null : Player(S(order, "uid"));
			if (p == null || Each(Table("ShopItems"), "m_Treasure").FirstOrDefault(t => sObjectIds.GetValueOrDefault(S(t, "m_Id"), -1) == I(order, "package_id")) is not J pack
				|| f["amount"] != (I(order, "paid_amount") * 100).ToString())
				return "error";
			order["status"] = "paid";
			Add(p, "gem", I(pack, "m_In"));
			ChatPush(o => o.Uid == S(p, "uid"), EventCode.SC_PAY_COMPLETE, Typed("SCPayComplete", "goodsID", I(order, "package_id")));
			return "ok";
		}

		// GET /gamedata: a zip holding "data.bytes" = the inner bundle (an empty zip) XOR-ed with "Blo"
		static byte[] GameData()
		{
			MemoryStream inner = new MemoryStream();
			new ZipArchive(inner, ZipArchiveMode.Create, true).Dispose();
			byte[] data = inner.ToArray(), key = Encoding.UTF8.GetBytes("Blo");
			for (int i = 0; i < data.Length; i++)
				data[i] ^= key[i % key.Length];
			MemoryStream outer = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(outer, ZipArchiveMode.Create, true))
			using (Stream entry = zip.CreateEntry("data.bytes").Open())
				entry.Write(data, 0, data.Length);
			return outer.ToArray();
		}

		void On(string name, Func<J, J, J> handler)
		{
			m_Api.Add(name, handler);
		}

		void Open(string name, Func<J, J, J> handler)
		{
			m_Api.Add(name, handler);
			m_Open.Add(name);
		}

		// state access
		J Root(string key)
		{
			return Sub(m_State, key);
		}

		A RootA(string key)
		{
			return List(m_State, key);
		}

		J Player(string uid)
		{
			return Root("players").TryGetValue(uid ?? "", out object p) ? (J)p : null;
		}

		IEnumerable<J> Players
		{
			get { return Root("players").Values.Cast<J>(); }
		}

		object Cfg(string key)
		{
			object v;
			return Root("config").TryGetValue(key, out v) ? v : sDefaults.TryGetValue(key, out v) ? v : null;
		}

		int CfgI(string key)
		{
			return Convert.ToInt32(Cfg(key) ?? 0);
		}

		string CfgS(string key)
		{
			return Convert.ToString(Cfg(key), CultureInfo.InvariantCulture);
		}

		J CfgJ(string key, string sub)
		{
			return (Cfg(key) as J)?.GetValueOrDefault(sub) as J;
		}

		// a table of the game as the client reads it (src/Resources/GameData/<name>.asset, copied beside the server)
		static J Table(string name)
		{
			return (J)Plain(JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GameData", name + ".asset"))).RootElement);
		}

		// the numbers of the client's EFObjectID names (src/UnityEditor/Scripts/EZEnum.cs, copied beside the server), which it sends as shop codes
		static readonly Dictionary<string, int> sObjectIds = ObjectIds();

		static Dictionary<string, int> ObjectIds()
		{
			Dictionary<string, int> ids = new Dictionary<string, int>();
			string body = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "EZEnum.cs")).Split("enum EFObjectID")[1].Split('}')[0];
			int value = 0;
			foreach (string[] e in Regex.Replace(body, "//.*", "").Trim(' ', '\t', '\r', '\n', '{').Split(',').Select(e => e.Split('=')))
				ids[e[0].Trim()] = value = e.Length > 1 ? int.Parse(e[1]) : value + 1;
			return ids;
		}

		// an item's entry in ItemAssets.asset (in any of its cnf_item_ lists), and the sum of its effects of one kind (att)
		static J ItemCfg(string code)
		{
			return Table("ItemAssets").Where(kv => kv.Key.StartsWith("cnf_item_")).SelectMany(kv => (kv.Value as A ?? new A()).OfType<J>()).FirstOrDefault(c => S(c, "item_code") == code);
		}

		static int Effect(string code, string att)
		{
			return Each(ItemCfg(code), "effects").Where(e => S(e, "att") == att).Sum(e => I(e, "val"));
		}

		// plain values: J, A, string, long, double, bool
		static long Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		static object Get(J j, string k)
		{
			return j != null && j.TryGetValue(k, out object v) ? v : null;
		}

		static int I(J j, string k, int d = 0)
		{
			object v = Get(j, k);
			return v == null || "".Equals(v) ? d : Convert.ToInt32(v, CultureInfo.InvariantCulture);
		}

		static long L(J j, string k)
		{
			object v = Get(j, k);
			return v == null || "".Equals(v) ? 0 : Convert.ToInt64(v, CultureInfo.InvariantCulture);
		}

		static string S(J j, string k)
		{
			return Convert.ToString(Get(j, k), CultureInfo.InvariantCulture) ?? "";
		}

		// the J (or A) under k, made when missing (a detached one when j is null)
		static J Sub(J j, string k)
		{
			J sub = Get(j, k) as J;
			if (sub == null && j != null)
				j[k] = sub = new J();
			return sub ?? new J();
		}

		static A List(J j, string k)
		{
			A list = Get(j, k) as A;
			if (list == null && j != null)
				j[k] = list = new A();
			return list ?? new A();
		}

		static IEnumerable<J> Each(J j, string k)
		{
			return (Get(j, k) as A ?? new A()).OfType<J>();
		}

		static int Add(J j, string k, int n)
		{
			int v = I(j, k) + n;
			j[k] = v;
			return v;
		}

		static J Ok(params object[] pairs)
		{
			return Err(0, pairs);
		}

		static J Err(int code, params object[] pairs)
		{
			J j = new J { { "code", code } };
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				j[(string)pairs[i]] = pairs[i + 1];
			return j;
		}

		static string Json(object o)
		{
			return JsonSerializer.Serialize(o, sJson);
		}

		static object Plain(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					J j = new J();
					foreach (JsonProperty p in e.EnumerateObject())
						j[p.Name] = Plain(p.Value);
					return j;
				case JsonValueKind.Array:
					return e.EnumerateArray().Select(Plain).ToList();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
			}
			return null;
		}

		// doubles keep a decimal point so that the client decodes them as double (EvtDTLogin reads "left_time" as double)
		class DoubleText : JsonConverter<double>
		{
			public override double Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
			{
				return reader.GetDouble();
			}

			public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
			{
				writer.WriteRawValue(value.ToString("0.0###############", CultureInfo.InvariantCulture));
			}
		}
	}
}

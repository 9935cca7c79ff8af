// Stand-in for the game's server: the login sequence, the player's role variables and base, the periodic api.cmdsCall.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		// role variables the client reads from api.getRoleVar, and those api.cmdsCall sets as the client sends them
		static readonly string[] sRoleVars = { "uid", "nickname", "gem", "gold", "oil", "exp", "achieve_point", "tutorial", "star", "event_score",
			"shield_end_time", "obstacle_update_ts", "solider_levels", "maglvs", "hero_list", "head", "power", "medal", "skill", "tr", "online",
			"union_left_ts", "lim", "licw" };
		static readonly string[] sClientVars = { "nickname", "oil", "gold", "exp", "achieve_point", "castle", "solider_levels", "maglvs",
			"obstacle_update_ts", "town", "tutorial", "fmt", "lim", "licw" };

		void AddLogin()
		{
			Open("report.requestGameDataVersion", (q, p) => Ok("version", CfgI("data_version") + ":0"));
			Open("api.getVirtualServers", GetVirtualServers);
			Open("report.getSystemNews", (q, p) => Ok("time", Now, "data", RootA("news").OfType<J>().Where(n => L(n, "expire_ts") > Now
				&& (!n.ContainsKey("server_id") || I(n, "server_id") == I(q, "server_id")) && (!n.ContainsKey("lang") || S(n, "lang") == S(q, "lang"))).ToList()));
			Open("api.loginDevice", LoginDevice);
			Open("api.loginSocial", LoginSocial);
			Open("api.getServerTS", (q, p) => Ok("server_ts", Now));
			Open("api.checkClientFile", (q, p) => Ok("check_res", CfgJ("client_md5", S(q, "client_version")) is J md5 && S(md5, S(q, "client_type")) != S(q, "client_md5") ? "error" : "ok"));
			Open("api.clientLog", (q, p) => { Console.Error.WriteLine("client log: " + Json(Get(q, "log"))); return Ok(); });
			On("api.heartbeat", (q, p) => Ok());
			On("api.offline", Offline);
			On("api.logLevelUp", (q, p) => Ok("level", p["level"] = I(q, "new_lv")));
			On("api.updateDeviceToken", UpdateDeviceToken);
			On("item.getItems", (q, p) => { J t = Player(S(q, "uid")) ?? p; return Ok("capacity", I(t, "capacity"), "items", List(t, "items")); });
			On("api.getRoleVar", GetRoleVar);
			On("api.getAllBuildData", GetAllBuildData);
			On("api.cmdsCall", CmdsCall);
		}

		J GetVirtualServers(J q, J p)
		{
			J me = Player(S(Root("devices"), S(q, "device_id")));
			A servers = new A();
			foreach (J s in ((A)Cfg("servers")).OfType<J>())
			{
				int id = I(s, "server_id");
				servers.Add(new J { { "name", S(s, "name") }, { "server_id", id }, { "players", Players.Count(x => I(x, "server_id") == id) },
					{ "online", Players.Count(x => I(x, "server_id") == id && I(x, "status") == 1) } });
			}
			return Ok("last_play", me == null ? -1 : I(me, "server_id"), "servers", servers);
		}

		// login: 0 normal, 1 under attack (left_time), 2 version too old, 3 digest mismatch
		J LoginDevice(J q, J p)
		{
			string device = S(q, "device_id");
			string digest = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(device + ":" + S(q, "site_id") + ":" + S(q, "version")))).ToLowerInvariant();
			if (device == "" || S(q, "digest") != digest)
				return Ok("login", 3, "t", 0, "u", "");
			if (I(q, "version") < CfgI("min_version"))
				return Ok("login", 2, "t", 0, "u", "");
			p = Players.FirstOrDefault(x => S(x, "device") == device && I(x, "server_id") == I(q, "server_id")) ?? NewPlayer(device, I(q, "server_id"));
			Root("devices")[device] = p["uid"];
			long left = L(p, "attacked_until") - Now;
			if (left > 0)
				return Ok("login", 1, "t", 0, "u", "", "left_time", (double)left);
			p["t"] = Now;
			p["status"] = 1;
			A online = List(p, "online");
			online[2] = Now;
			return Ok("login", 0, "t", p["t"], "u", p["u"], "uid", p["uid"], "nickname", p["nickname"]);
		}

		J Offline(J q, J p)
		{
			A online = List(p, "online");
			online[1] = Convert.ToInt64(online[1]) + Now - Convert.ToInt64(online[2]);
			online[2] = Now;
			p["status"] = Now;
			return Ok();
		}

		// a new device gets a new player: a town center, a builder's hut, the empire castle's ruin, a few obstacles, starting resources
		J NewPlayer(string device, int server)
		{
			J users = Root("users");
			string uid = NewId(), u = (10001 + users.Count).ToString();
			J p = new J
			{
				{ "uid", uid }, { "u", u }, { "device", device }, { "server_id", server }, { "nickname", "" }, { "invite_code", u }, { "status", 0 },
				{ "gem", CfgI("start_gem") }, { "gold", CfgI("start_gold") }, { "oil", CfgI("start_oil") }, { "exp", 0 }, { "achieve_point", 0 },
				{ "tutorial", -1 }, { "star", 0 }, { "event_score", 0 }, { "shield_end_time", 0 }, { "obstacle_update_ts", Now },
				{ "solider_levels", "1;1;1;1;1;1;1;1;1;1;1;1;1" }, { "maglvs", "1;1;1;1" }, { "hero_list", new A() }, { "power", -1 },
				{ "head", new J { { "id", 3001 }, { "ids", new A { 3001 } } } }, { "medal", new A { 0, 0 } }, { "lim", 0 }, { "licw", 0 },
				{ "skill", new J { { "skills", new A() }, { "use", new A() } } }, { "online", new A { 0, 0, Now } }, { "capacity", CfgI("capacity") },
				{ "tr", new J { { "a", new A() }, { "ar", new A() }, { "b", new A() }, { "br", new A() }, { "c", new A() } } }, { "items", new A() },
			};
			J builds = Sub(p, "builds");
			int[][] start = { new[] { 0, 20 * 44 + 20, 1 }, new[] { 1, 20 * 44 + 26, 1 }, new[] { 13, 26 * 44 + 20, 0 }, new[] { 107, 8 * 44 + 10, 1 },
				new[] { 109, 34 * 44 + 30, 1 }, new[] { 101, 10 * 44 + 34, 1 } };
			for (int i = 0; i < start.Length; i++)
			{
				J b = new J { { "build_id", i + 1 }, { "build_type", start[i][0] }, { "position", start[i][1] }, { "level", start[i][2] }, { "status", 1 }, { "update_end_time", 0 } };
				if (start[i][0] == 1)
					b["upgrade_building_id"] = 0;
				if (start[i][0] == 13)
					foreach (var kv in new J { { "solider_list", new A() }, { "total_vol", 0 }, { "cur_vol", 0 }, { "last_request_time", 0 }, { "is_complete", 0 } })
						b[kv.Key] = kv.Value;
				builds[(i + 1).ToString()] = b;
			}
			users[u] = uid;
			Root("players")[uid] = p;
			Root("devices")[device] = uid;
			return p;
		}

		J LoginSocial(J q, J p)
		{
			string device = S(q, "device_id"), sns = S(q, "sns_uid");
			J snsMap = Root("sns");
			string bound = S(snsMap, sns);
			J mine = Player(S(Root("devices"), device));
			if (mine == null || I(q, "createnew") == 1)
			{
				if (mine != null)
					mine["device"] = "";
				mine = NewPlayer(device, mine == null ? 1 : I(mine, "server_id"));
			}
			bool deviceBound = S(mine, "sns") != "";
			if (I(q, "createnew") == 1 || bound == "" && !deviceBound)
			{
				snsMap[sns] = mine["uid"];
				mine["sns"] = sns;
			}
			return Ok("sns_bind", bound != "", "same", bound == S(mine, "uid"), "sns_bind_uid", bound, "device_bind_sns", deviceBound, "login", true);
		}

		J UpdateDeviceToken(J q, J p)
		{
			J t = Player(S(q, "uid"));
			if (t == null || S(q, "device_id") == "")
				return Err(NotFound);
			if (Player(S(Root("devices"), S(q, "device_id"))) is J old)
				old["device"] = "";
			Root("devices")[S(q, "device_id")] = t["uid"];
			t["device"] = S(q, "device_id");
			return Ok();
		}

		J RoleVars(J t)
		{
			J r = Ok();
			foreach (string k in sRoleVars)
				if (t.ContainsKey(k))
					r[k] = t[k];
			J u = UnionOf(t);
			r["union"] = u == null ? "" : UnionInfo(u, t);
			r["league"] = League(t);
			r["s_rank"] = r["g_rank"] = 1 + Players.Count(x => I(x, "achieve_point") > I(t, "achieve_point"));
			return r;
		}

		// var_name "$p" own, "$o"/"$f" another player's (uid), else a comma list of names; "li" picks a saved layout's hero positions
		J GetRoleVar(J q, J p)
		{
			string names = S(q, "var_name");
			J t = names == "$o" || names == "$f" ? Player(S(q, "uid")) : p;
			if (t == null)
				return Err(NotFound);
			J all = RoleVars(t);
			J layout = Layout(t, Get(q, "li"));
			if (layout != null)
				all["hero_list"] = Each(t, "hero_list").Select(h => new J(h) { ["position"] = Get(Sub(layout, "hpos"), S(h, "hero_id")) ?? h["position"] }).ToList<object>();
			all["hero_list"] = Each(all, "hero_list").Select(h => new J(h) { ["equipment_list"] = Each(t, "items").Where(it => I(it, "place") % 8 == 1 && I(it, "position") == I(h, "hero_id")).ToList<object>() }).ToList<object>();
			if (names.StartsWith("$"))
				return all;
			J r = Ok();
			foreach (string n in names.Split(','))
				if (all.ContainsKey(n))
					r[n] = all[n];
			return r;
		}

		// the saved layout named by li: "m" the match map, "cw" the city war map, or its number
		J Layout(J t, object li)
		{
			string key = li == null ? null : "m".Equals(li) ? S(t, "lim") : "cw".Equals(li) ? S(t, "licw") : Convert.ToString(li);
			return key == null ? null : Get(Sub(t, "layouts"), key) as J;
		}

		J GetAllBuildData(J q, J p)
		{
			J t = q.ContainsKey("uid") ? Player(S(q, "uid")) : p;
			if (t == null)
				return Err(NotFound);
			J layout = Layout(t, Get(q, "li"));
			// a numbered layout not saved yet has none of the buildings placed (obstacles stay)
			bool unsaved = layout == null && Get(q, "li") is long;
			J r = Ok();
			foreach (var b in Sub(t, "builds"))
				r[b.Key] = new J((J)b.Value) { ["position"] = Get(Sub(layout ?? new J(), "layout"), b.Key)
					?? (unsaved && (I((J)b.Value, "build_type") < 100 || I((J)b.Value, "build_type") >= 150) ? -1 : ((J)b.Value)["position"]) };
			return r;
		}

		J CmdsCall(J q, J p)
		{
			J r = Ok();
			if (!PutBuilds(p, Get(q, "build_list") as A, Get(q, "build_ids") as A))
				return Err(NotFound);
			// each achievement step claimed since the last one kept credits its gems (its rewardGem in Achievement.asset)
			foreach (J m in Each(q, "mission_list"))
			{
				A gems = Get(Each(Table("Achievement"), "data").FirstOrDefault(a => S(a, "mId") == S(m, "id")), "rewardGem") as A ?? new A();
				for (int step = I(Get(Sub(p, "achievements"), S(m, "id")) as J, "compelete_lv"); step < Math.Min(I(m, "compelete_lv"), gems.Count); step++)
					Add(p, "gem", Convert.ToInt32(gems[step]));
				Sub(p, "achievements")[S(m, "id")] = m;
			}
			if (q.ContainsKey("timestamp"))
				p["shield_end_time"] = L(q, "timestamp");
			foreach (string k in sClientVars)
				if (q.ContainsKey(k))
					p[k] = q[k];
			if (q.ContainsKey("item_list"))
				r["item"] = (Get(q, "item_list") as A).Where(id => BuyShop(p, Convert.ToInt32(id), 1, r) == 0).ToList();
			if (q.ContainsKey("gem") && I(q, "gem") > 0 && I(q, "gem") <= I(p, "gem"))
				Add(p, "gem", -I(q, "gem"));
			r["gem"] = p["gem"];
			foreach (J h in Each(q, "hero_list"))
				PutHero(p, h);
			if (q.ContainsKey("tr"))
				r["tr"] = Train(p, Get(q, "tr") as A) ? new J() : new J { { "e", DataCheck } };
			if (q.ContainsKey("quit"))
				Offline(q, p);
			return r;
		}
	}
}

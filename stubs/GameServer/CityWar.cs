// Stand-in for the game's server: the city war (cities held by players on the maps of CityWar.asset) and the war of the
// powers (forces 1-3 and 4 = NPC over the cities of CityWar2.asset), kept as plain lists in the state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// the city war codes of WWWManager
		public const int ErrCwInvalidCity = -31, ErrCwInvalidPath = -32, ErrCwWrongTime = -33, ErrCwNoEmpireInfo = -34, ErrCwInProtect = -37, ErrCwNoTime = -39;

		void AddCityWar()
		{
			On("union.getAllCities", (q, p) => Ok("cities", Cities(I(q, "map")).Select(c => (object)CityEntry(c)).ToList(),
				"player", new A { I(Sub(p, "cw"), "city"), L(Sub(p, "cw"), "tax_ts"), L(Sub(p, "cw"), "attack_ts") }));
			On("union.attackCity", AttackCity);
			On("union.endAttack", EndAttack);
			On("union.getCityBattle", (q, p) => City(I(q, "city_id")) is J c && List(c, "logs").Count > 0 ? Ok("battle", List(c, "logs")) : Err(-1));
			On("union.getNextTime", (q, p) => Each(Table("CityWar"), "m_AvailableWorlds").Any() ? Err(AtWar() ? ErrCwInvalidCity : ErrCwNoTime, "end_ts", WarEdge(AtWar() ? 1 : 0), "season_end", NextWeek) : Ok());
			On("union.getCityRewards", CityRewards);
			On("union.getCityOwnerId", (q, p) => City(I(q, "city_id")) is J c ? Ok("uid", S(c, "hold_uid")) : Err(ErrCwInvalidCity));
			On("union.addCityLife", AddCityLife);
			On("leaderboard.getCWBattle", (q, p) => Ok("unions", Unions.OrderByDescending(u => I(u, "cw_score")).Take(50)
				.Select(u => (object)new J { { "name", u["name"] }, { "level", I(u, "level", 1) }, { "flag", I(u, "flag") }, { "score", I(u, "cw_score") } }).ToList()));
			On("leaderboard.getCWOccupy", (q, p) => Ok("unions", Unions.Select(u => new { u, held = Cities(I(q, "map")).Where(c => Get(c, "union_info") is A ui && ui.Count > 0 && Convert.ToString(ui[0]) == S(u, "union_id")).ToList() })
				.Where(e => e.held.Count > 0).Select(e => new J { { "name", e.u["name"] }, { "level", I(e.u, "level", 1) }, { "flag", I(e.u, "flag") }, { "score", e.held.Sum(c => Now - L(c, "hold_ts")) }, { "extra", e.held.Max(c => I(c, "id")) } })
				.OrderByDescending(e => L(e, "score")).Take(50).ToList<object>()));
			On("union.getPowerTimes", (q, p) => PowerCityCount <= 0 ? Ok("status", 0, "power_ts_status", 0, "end_ts", -1, "power_ts", -1)
				: Ok("status", AtWar("cw2_war") ? -1 : -2, "power_ts_status", 0, "end_ts", WarEdge(AtWar("cw2_war") ? 1 : 0, "cw2_war"), "power_ts", NextWeek));
			On("union.getPowerCities", (q, p) => PowerCityCount <= 0 ? Err(-1) : Ok("cities", PowerCities().Select(c => (object)new J { { "id", c["id"] }, { "power_id", c["power_id"] },
				{ "status", c["status"] } }).ToList(), "user", Warrior(p)));
			On("union.getPowers", (q, p) => Ok("powers", Enumerable.Range(1, 3).Select(i => (object)new J { { "score", I(Sub(Root("cw2"), "powers"), i.ToString()) }, { "status", 1 } }).ToList(),
				"u_power_id", I(UnionOf(p), "power_id", -1)));
			On("union.addPower", (q, p) => UnionOf(p) is J u && I(q, "type") >= 1 && I(q, "type") <= 3 && (I(u, "power_id") == I(q, "type") || I(u, "power_id") <= 0 && Job(p) >= 3)
				? Ok("power_id", u["power_id"] = p["power"] = I(q, "type")) : Err(NotFound));
			On("union.move", (q, p) => PowerCity(I(q, "start_pos")) is J c && Get(q, "path") is A path && path.Count > 0
				? Ok("status", c["status"], "power_id", c["power_id"], "path", Warrior(p)["path"] = path, "mv_ts", Warrior(p)["mv_ts"] = Now) : Err(-6));
			On("union.reach", (q, p) => PowerCity(I(q, "city_id")) is J c ? Ok("status", c["status"], "power_id", c["power_id"] = List(c, "ph").Count == 0 ? I(p, "power") : c["power_id"],
				"pos", Warrior(p)["pos"] = c["id"], "path", Warrior(p)["path"] = new A()) : Err(-5, "pos", Warrior(p)["pos"]));
			On("union.joinCity", (q, p) => PowerCity(I(q, "city_id")) is J c && I(Warrior(p), "pos") == I(c, "id")
				? Ok("side", Enlist(c, p, I(c, "power_id") == I(p, "power") ? "ph" : "pa")) : Err(-4));
			On("union.leftCity", (q, p) => PowerCity(I(q, "city_id")) is J c && (List(c, "ph").Remove(p["uid"]) | List(c, "pa").Remove(p["uid"]))
				? Ok("status", c["status"], "power_id", c["power_id"]) : Err(-1));
			On("union.getCityById", GetPowerCity);
			On("union.recoverHp", (q, p) => CfgI("cw2_hp") > I(Warrior(p), "hp") && Pay(p, "gem", (CfgI("cw2_hp") - I(Warrior(p), "hp")) / I(Table("CityWar2"), "m_ChangeRate"))
				? Ok("gem", p["gem"], "hp", Warrior(p)["hp"] = CfgI("cw2_hp"), "rc_ts", Warrior(p)["rc_ts"] = Now) : Err(NoGem, "gem", p["gem"]));
			On("union.attack", PowerAttack);
			On("union.endPowerAttack", EndPowerAttack);
			On("union.getPowerTasks", (q, p) => Ok("score", List(p, "medal").LastOrDefault() ?? 0, "tasks", PowerCities().Where(c => Array.IndexOf(sHomes, I(c, "id")) < 0).Take(2)
				.Select(c => (object)new J { { "id", c["id"] }, { "power_id", c["power_id"] }, { "status", List(Warrior(p), "rewarded").Contains(c["id"]) ? 1 : 0 } }).ToList()));
			On("union.rewardTask", RewardPowerTask);
			On("union.getUnionLeadboard", (q, p) => Ok("unions", Unions.Where(u => I(u, "power_id") == I(q, "power_id")).OrderByDescending(u => I(u, "power_score")).Take(50)
				.Select(u => (object)new J { { "level", I(u, "level", 1) }, { "flag", I(u, "flag") }, { "score", I(u, "power_score") }, { "union_id", u["union_id"] }, { "name", u["name"] },
					{ "server_id", I(Player(Sub(u, "members").Keys.First()), "server_id") },
					{ "caesar", Sub(u, "members").Where(m => I((J)m.Value, "role_grade") == 4).Select(m => S(Player(m.Key), "nickname")).FirstOrDefault() ?? "" } }).ToList()));
		}

		// a task city (one of the first two outside the homes) held by the player's power after the battle gives half the player's medals once
		J RewardPowerTask(J q, J p)
		{
			J c = PowerCity(I(q, "city_id"));
			A rewarded = List(Warrior(p), "rewarded");
			if (c == null || AtWar("cw2_war") || Array.IndexOf(sHomes, I(c, "id")) >= 0 || I(c, "power_id") != I(p, "power") || rewarded.Contains(c["id"]))
				return Err(NotFound);
			rewarded.Add(c["id"]);
			return Ok("event_score", Add(p, "event_score", Convert.ToInt32(List(p, "medal").LastOrDefault() ?? 0) / 2));
		}

		// the player uid founds an empire of that name (tests and operators)
		public void Found(string uid, string name)
		{
			lock (m_State)
				CreateUnion(new J { { "name", name }, { "flag", 1 }, { "force", 0 } }, Player(uid));
		}

		// the war runs daily between the seconds of "cw_war" [start, end]; the rest of the day the holders collect their taxes
		bool AtWar(string key = "cw_war")
		{
			A w = (A)Cfg(key);
			return Now % 86400 >= Convert.ToInt64(w[0]) && Now % 86400 < Convert.ToInt64(w[1]);
		}

		long WarEdge(int i, string key = "cw_war")
		{
			long t = Now / 86400 * 86400 + Convert.ToInt64(((A)Cfg(key))[i]);
			return t > Now ? t : t + 86400;
		}

		// the NPC that holds the free cities: a player with a new base
		string Npc
		{
			get { J n = PlayerOf("npc"); n["nickname"] = "NPC"; return S(n, "uid"); }
		}

		// a city war map of CityWar.asset by its index in m_AvailableWorlds, and a city's full life: its tier's m_MaxDefense
		static J CityMap(J table, int map)
		{
			return Each(table, "m_AvailableWorlds").ElementAtOrDefault(map) is J w ? Each(table, "m_Maps").ElementAtOrDefault(I(w, "m_MapId")) : null;
		}

		static int CityLife(int id)
		{
			J table = Table("CityWar");
			return I((J)List(table, "m_CityTierData")[I(Each(CityMap(table, id >> 16), "m_Cities").ElementAt((id & 0xffff) - 1), "m_Tier")], "m_MaxDefense");
		}

		// the cities of a map: id = map << 16 | n, NPC held at first
		List<J> Cities(int map)
		{
			J all = Root("cities");
			int count = Each(CityMap(Table("CityWar"), map), "m_Cities").Count();
			for (int n = 1; n <= count; n++)
				if (!all.ContainsKey(((map << 16) | n).ToString()))
					all[((map << 16) | n).ToString()] = new J { { "id", (map << 16) | n }, { "hold_uid", Npc }, { "hold_name", "" }, { "hold_town", 1 }, { "union_info", new A() },
						{ "shield_end_ts", 0 }, { "curr_life", CityLife((map << 16) | n) }, { "hold_ts", 0 }, { "attacker", "" }, { "attack_ts", 0 }, { "last_rebuild_ts", 0 },
						{ "rebuild_times", 0 }, { "is_npc", 1 }, { "attacker_uid", "" } };
			return all.Values.Cast<J>().Where(c => I(c, "id") >> 16 == map).ToList();
		}

		public J City(int id)
		{
			Cities(id >> 16);
			return Get(Root("cities"), id.ToString()) as J;
		}

		static J CityEntry(J c)
		{
			J e = new J(c);
			e.Remove("logs");
			return e;
		}

		void Release(J p)
		{
			if (City(I(Sub(p, "cw"), "city")) is J old && S(old, "hold_uid") == S(p, "uid"))
				foreach (var kv in new J { { "hold_uid", Npc }, { "hold_name", "" }, { "union_info", new A() }, { "is_npc", 1 } })
					old[kv.Key] = kv.Value;
			Sub(p, "cw")["city"] = 0;
		}

		J AttackCity(J q, J p)
		{
			J c = City(I(q, "city_id")), u = UnionOf(p);
			if (u == null)
				return Err(ErrCwNoEmpireInfo);
			if (c == null || S(c, "hold_uid") == S(p, "uid"))
				return Err(ErrCwInvalidCity);
			if (!(Get(q, "path_ids") is A path) || path.Count == 0)
				return Err(ErrCwInvalidPath);
			if (!AtWar())
				return Err(ErrCwWrongTime);
			if (L(c, "shield_end_ts") > Now)
				return Err(ErrCwInProtect);
			if (S(c, "attacker") != "" && L(c, "attack_ts") + I(Table("CityWar"), "m_AttackProtectDuration") > Now)
				return Err(ErrCwWrongTime);
			Release(p);
			c["attacker"] = S(p, "nickname");
			c["attacker_uid"] = p["uid"];
			c["attack_ts"] = Sub(p, "cw")["attack_ts"] = Now;
			ChatCity(c, 3);
			return Ok("hold_uid", S(c, "hold_uid"), "curr_life", I(c, "curr_life"));
		}

		// score takes the city's life; at 0 the attacker holds the city; the log is [held 1/0, uid, name, empire name, flag, life, time]
		J EndAttack(J q, J p)
		{
			J c = City(I(q, "city_id")), u = UnionOf(p);
			if (c == null || S(c, "attacker_uid") != S(p, "uid"))
				return Err(ErrCwInvalidCity);
			c["attacker"] = c["attacker_uid"] = "";
			int life = Math.Max(0, I(c, "curr_life") - I(q, "score")), gained = Math.Clamp(I(q, "star"), 0, 3) * 10;
			if (life == 0)
			{
				foreach (var kv in new J { { "hold_uid", p["uid"] }, { "hold_name", S(p, "nickname") }, { "hold_town", I(p, "town", 1) }, { "hold_ts", Now }, { "is_npc", 0 },
					{ "union_info", u == null ? new A() : new A { u["union_id"], u["name"], u["flag"] } }, { "shield_end_ts", Now + 3600 } })
					c[kv.Key] = kv.Value;
				life = CityLife(I(c, "id"));
				Sub(p, "cw")["city"] = c["id"];
				Sub(p, "cw")["tax_ts"] = Now;
			}
			c["curr_life"] = life;
			Add(p, "event_score", gained);
			if (u != null)
				Add(u, "cw_score", I(q, "score"));
			List(c, "logs").Add(Json(new A { life == CityLife(I(c, "id")) && S(c, "hold_uid") == S(p, "uid") ? 1 : 0, S(p, "uid"), S(p, "nickname"), S(u, "name"),
				u == null ? "" : S(u, "flag"), life, Now }));
			ChatCity(c, 4, S(c, "hold_uid") == S(p, "uid") ? 1 : 0);
			return Ok("event_score", gained, "curr_life", life, "shield_end_ts", L(c, "shield_end_ts"), "hold_flag", S(c, "hold_uid") == S(p, "uid") ? 1 : 0);
		}

		static readonly J sTaxes = new J { { "RESOURCE_Gold", "gold" }, { "RESOURCE_Food", "oil" } };

		// a held city gives 10 event score an hour; the cities of the player or of its empire (not NPC) give the gold and food of their tier in CityWar.asset
		// for each interval since the last tax, the joining of the empire and a day ago, the others' cities at its colleague scale, as the city panel counts them
		J CityRewards(J q, J p)
		{
			J cw = Sub(p, "cw"), c = City(I(cw, "city")), u = UnionOf(p), table = Table("CityWar"), r = Ok("event_score", 0);
			J map = Each(table, "m_Maps").ElementAt(I(Each(table, "m_AvailableWorlds").ElementAt(I(q, "map")), "m_MapId"));
			long interval = L(table, "m_ProductInterval"), from = Math.Max(Math.Max(L(cw, "tax_ts"), L(Member(u, p), "add_ts")), Now - 86400);
			if (c == null || S(c, "hold_uid") != S(p, "uid") || I(c, "id") >> 16 != I(q, "map"))
				c = null;
			foreach (J held in Cities(I(q, "map")).Where(h => I(h, "is_npc") == 0 && (u == null ? h == c : Get(h, "union_info") is A ui && ui.Count > 0 && Convert.ToString(ui[0]) == S(u, "union_id"))))
				for (long t = Math.Max(from, L(held, "hold_ts")) + interval; t <= Now; t += interval)
					foreach (J product in Each((J)((A)table["m_CityTierData"])[I(Each(map, "m_Cities").ElementAt((I(held, "id") & 0xffff) - 1), "m_Tier")], "m_Products"))
						if (S(product, "m_ItemId") == "" && sTaxes.TryGetValue(S(product, "m_ResourceType"), out object res))
						{
							int amount = Math.Min(I(product, "m_Base") + (int)((t - L(held, "hold_ts")) / interval) * I(product, "m_Add"), I(product, "m_Max"));
							r[(string)res] = Add(p, (string)res, held == c ? amount : (int)Math.Floor(Convert.ToSingle(table["m_ColleagueTaxScale"]) * amount));
						}
			if (c != null)
				r["event_score"] = (int)((Now - L(cw, "tax_ts")) / 3600) * 10;
			Add(p, "event_score", (int)r["event_score"]);
			cw["tax_ts"] = Now;
			return r;
		}

		// -1 not the empire's city, -2 full life, -3 built within the hour
		J AddCityLife(J q, J p)
		{
			J c = City(I(q, "city_id"));
			if (c == null || S(c, "hold_uid") != S(p, "uid") && !(Get(c, "union_info") is A ui && ui.Count > 0 && Convert.ToString(ui[0]) == S(UnionOf(p), "union_id")))
				return Err(-1);
			if (I(c, "curr_life") >= CityLife(I(c, "id")))
				return Err(-2);
			if (L(c, "last_rebuild_ts") + 3600 > Now)
				return Err(-3);
			c["curr_life"] = Math.Min(CityLife(I(c, "id")), I(c, "curr_life") + 10);
			Add(c, "rebuild_times", 1);
			c["last_rebuild_ts"] = Now;
			ChatCity(c, 1);
			return Ok("curr_life", c["curr_life"], "time", c["last_rebuild_ts"]);
		}

		// the seconds the client may take from union.attack to the start of the battle's clock (its cloud fade and the battle's scene)
		const int BattleOpenTime = 30;

		// the home cities of the powers 1-3
		static readonly int[] sHomes = { 0, 1, 66, 96 };

		// the world war's cities: those of the first map of CityWar2.asset, as the client lays them out
		static int PowerCityCount
		{
			get { return Each(Each(Table("CityWar2"), "m_Maps").FirstOrDefault(), "m_Cities").Count(); }
		}

		// the powers' cities: {id, power_id (4 = NPC), status (time of the last fight), ph: defenders, pa: attackers, vs: [[attacker, defender]]};
		// a fight not ended once its battle is surely over (pvpBattleTime of PVPAssets.asset, and the time the client takes to open it) ends without score
		List<J> PowerCities()
		{
			J cities = Sub(Root("cw2"), "cities");
			for (int n = 1; n <= PowerCityCount; n++)
				if (!cities.ContainsKey(n.ToString()))
					cities[n.ToString()] = new J { { "id", n }, { "power_id", Array.IndexOf(sHomes, n) > 0 ? Array.IndexOf(sHomes, n) : 4 }, { "status", 0 } };
			foreach (J c in cities.Values.Cast<J>())
				foreach (A v in (Get(c, "vs") as A ?? new A()).OfType<A>().Where(v => L(Warrior(Player((string)v[0])), "ah_ts") + I(Table("PVPAssets"), "pvpBattleTime") + BattleOpenTime <= Now).ToList())
				{
					List(c, "vs").Remove(v);
					Warrior(Player((string)v[0]))["status"] = Warrior(Player((string)v[1]))["status"] = 1;
				}
			return cities.Values.Cast<J>().ToList();
		}

		public J PowerCity(int id)
		{
			return PowerCities().FirstOrDefault(c => I(c, "id") == id);
		}

		// the player in the war of the powers: status 0 idle, 1 choosing, 2 fighting; pos: city; hp recovers by the second and with gems
		J Warrior(J p)
		{
			J w = Sub(p, "cw2");
			foreach (var kv in new J { { "status", 0 }, { "pos", sHomes[Math.Clamp(I(p, "power"), 1, 3)] }, { "hp", CfgI("cw2_hp") }, { "rc_ts", Now }, { "ah_ts", 0 }, { "mv_ts", 0 }, { "path", new A() } })
				if (!w.ContainsKey(kv.Key))
					w[kv.Key] = kv.Value;
			if (I(w, "status") != 2)
			{
				w["hp"] = (int)Math.Min(CfgI("cw2_hp"), I(w, "hp") + (Now - L(w, "rc_ts")) * I(Table("CityWar2"), "m_RecHpPerSec"));
				w["rc_ts"] = Now;
			}
			return w;
		}

		string Enlist(J c, J p, string side)
		{
			if (!List(c, side).Contains(p["uid"]))
				List(c, side).Add(p["uid"]);
			Warrior(p)["status"] = 1;
			return side;
		}

		J GetPowerCity(J q, J p)
		{
			J c = PowerCity(I(q, "city_id")), w = Warrior(p);
			if (c == null)
				return Err(-2);
			if (I(w, "hp") <= 0 || !List(c, "ph").Contains(p["uid"]) && !List(c, "pa").Contains(p["uid"]))
				return Err(-1, "hp", w["hp"], "rc_ts", w["rc_ts"], "pos", w["pos"]);
			Func<J, J> card = t => new J { { "uid", S(t, "uid") }, { "nickname", S(t, "nickname") }, { "head", HeadOf(t) }, { "power_id", I(t, "power") }, { "exp", I(t, "exp") },
				{ "hp", I(Warrior(t), "hp") } };
			return Ok("ph", List(c, "ph").Select(uid => (object)card(Player((string)uid))).ToList(), "pa", List(c, "pa").Select(uid => (object)card(Player((string)uid))).ToList(),
				"vs", List(c, "vs").OfType<A>().Select(v => (object)new J(card(Player((string)v[0]))) { ["d_uid"] = v[1], ["d_nickname"] = S(Player((string)v[1]), "nickname"),
					["d_head"] = HeadOf(Player((string)v[1])), ["d_power_id"] = I(Player((string)v[1]), "power"), ["d_exp"] = I(Player((string)v[1]), "exp") }).ToList(),
				"power_id", c["power_id"], "pa_cnt", List(c, "pa").Count, "ph_cnt", List(c, "ph").Count);
		}

		// -1 the war is over, -2 the defender left, -3 no life left
		J PowerAttack(J q, J p)
		{
			J c = PowerCity(I(q, "city_id")), t = Player(S(q, "defend_uid"));
			if (c == null)
				return Err(-1);
			if (t == null || !List(c, "ph").Contains(t["uid"]))
				return Err(-2);
			if (I(Warrior(p), "hp") <= 0)
				return Err(-3);
			List(c, "vs").Add(new A { p["uid"], t["uid"] });
			Warrior(p)["status"] = Warrior(t)["status"] = 2;
			Warrior(p)["ah_ts"] = c["status"] = Now;
			return Ok("hp", Warrior(p)["hp"], "defend_hp", Warrior(t)["hp"]);
		}

		// the scores are each side's life left (of 10000, PvPBattleUI); the attacker's medals grow by the life it took; a city without defenders goes to the attacker's power
		J EndPowerAttack(J q, J p)
		{
			J c = PowerCity(I(q, "city_id")), t = Player(S(q, "defend_uid"));
			A fight = c == null ? null : List(c, "vs").OfType<A>().FirstOrDefault(v => S(p, "uid") == (string)v[0] && S(t, "uid") == (string)v[1]);
			if (fight == null)
				return Err(-1);
			List(c, "vs").Remove(fight);
			Warrior(p)["status"] = Warrior(t)["status"] = 1;
			int taken = Math.Clamp(I(Warrior(t), "hp") - I(q, "defend_score"), 0, I(Warrior(t), "hp"));
			Warrior(p)["hp"] = Math.Clamp(I(q, "attack_score"), 0, I(Warrior(p), "hp"));
			if ((int)(Warrior(t)["hp"] = I(Warrior(t), "hp") - taken) == 0)
				List(c, "ph").Remove(t["uid"]);
			if (List(c, "ph").Count == 0)
				c["power_id"] = I(p, "power");
			A medal = List(p, "medal");
			medal[0] = Convert.ToInt32(medal[0]) + taken;
			medal[1] = Convert.ToInt32(medal[1]) + taken;
			Add(Sub(Root("cw2"), "powers"), I(p, "power").ToString(), taken);
			if (UnionOf(p) is J u)
				Add(u, "power_score", taken);
			return Ok("score", taken, "total_score", medal[1]);
		}
	}
}

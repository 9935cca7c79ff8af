// Stand-in for the game's server: empires (union.*): members and roles (1 member, 2 elder, 3 co-leader, 4 leader), soldiers sent
// to the empire castle, the empire tasks, gifts, technologies, donations and the empire shop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// the empire codes of WWWManager (NoUnion = ERROR_EF_NOEMPIRE)
		public const int ErrDiamond = -1, ErrPopularity = -2, ErrTaskDisable = -11, ErrTaskUnpurchased = -12, ErrTaskIndex = -13, ErrTaskClaimed = -15,
			ErrTaskChange = -16, ErrTaskPurchased = -17, ErrTaskParent = -18, ErrTaskType = -19, ErrTaskNoJob = -20;

		void AddUnion()
		{
			On("union.createUnion", CreateUnion);
			On("union.unionOp", UnionOp);
			On("union.updateUnionData", (q, p) => Job(p) < 3 ? Err(ErrTaskNoJob) : Set(UnionOf(p), q, "slogan", "restriction", "flag"));
			On("union.updateMemberResponsibility", UpdateResponsibility);
			On("union.exchangeRole", (q, p) => Member(UnionOf(p), Player(S(q, "change_uid"))) is J m && I(m, "role_grade") == Job(p) + 1 && Offline(Player(S(q, "change_uid"))) > 7 * 86400
				? Ok("grade", Swap(Member(UnionOf(p), p), m)) : Err(NotFound));
			On("union.updateSoldierVol", (q, p) => Castle(p) is J c ? Set(c, q, "cur_vol", "total_vol") : Err(NotFound));
			On("union.sendSoldier", SendSoldier);
			On("union.getRandomPlayers", (q, p) => Ok("ret", true, "user_infos", Players.Where(t => t != p && UnionOf(t) == null).OrderBy(t => Random.Shared.Next()).Take(I(q, "number", 10))
				.Select(t => (object)new J { { "uid", t["uid"] }, { "nickname", S(t, "nickname") }, { "exp", I(t, "exp") }, { "achieve_point", I(t, "achieve_point") } }).ToList()));
			On("union.getRandomUnions", (q, p) => Ok("ret", true, "unions", Unions.Where(u => Sub(u, "members").Count < CfgI("union_max")).OrderBy(u => Random.Shared.Next())
				.Take(I(q, "number", 10)).Select(u => (object)UnionEntry(u, 0)).ToList()));
			On("union.getUnionsWithName", (q, p) => Unions.Where(u => S(u, "name").Contains(S(q, "name"), StringComparison.OrdinalIgnoreCase)).Take(I(q, "number", 10))
				.Select(u => (object)UnionEntry(u, 0)).ToList() is A found && found.Count > 0 ? Ok("ret", true, "unions", found) : Ok("ret", false, "unions", new A()));
			On("message.sendUnionMessage", SendUnionMessage);
			On("union.getTasks", (q, p) => UnionOf(p) == null ? Ok("time", 0, "tasks", new A()) : Ok("time", Tasks(p)["time"], "tasks", Tasks(p)["list"]));
			On("union.changeTask", ChangeTask);
			On("union.buyTask", BuyTask);
			On("union.updateTask", UpdateTask);
			On("union.levelUp", UnionLevelUp);
			On("union.requestGifts", (q, p) => UnionOf(p) is J u ? Ok("gifts", Each(u, "gifts").Select(g => (object)GiftEntry(g, p)).ToList()) : Err(NoUnion));
			On("union.requestGiftDetail", (q, p) => Gift(p, I(q, "id")) is J g ? Ok("benlist", List(g, "takers").Select(uid => Player((string)uid))
				.Select(t => (object)new A { S(t, "nickname"), HeadOf(t), Job(t), I(t, "exp") }).ToList()) : Err(NotFound));
			On("union.drawGift", DrawGift);
			On("shop.getUnionGiftConfig", (q, p) => (Get(q, "ids") as A ?? new A()).Select(Convert.ToString).Where(id => CfgJ("union_gifts", id) != null)
				.Aggregate(Ok(), (r, id) => { r[id] = CfgJ("union_gifts", id); return r; }));
			On("union.skillLevelUp", SkillLevelUp);
			On("union.contribute", Contribute);
			On("union.buyItem", UnionBuyItem);
			On("union.unlockItem", UnlockItem);
		}

		public void ChangeUnion(string uid, Action<J> change)
		{
			lock (m_State)
				change(UnionOf(Player(uid)));
		}

		IEnumerable<J> Unions
		{
			get { return Root("unions").Values.Cast<J>(); }
		}

		J UnionOf(J t)
		{
			return Get(Root("unions"), S(t, "union_id")) is J u && Sub(u, "members").ContainsKey(S(t, "uid")) ? u : null;
		}

		static J Member(J u, J t)
		{
			return u == null || t == null ? null : Get(Sub(u, "members"), S(t, "uid")) as J;
		}

		int Job(J t)
		{
			return I(Member(UnionOf(t), t), "role_grade");
		}

		// seconds since the player went offline (0 while online)
		static long Offline(J t)
		{
			return I(t, "status") == 1 ? 0 : Now - L(t, "status");
		}

		static J Set(J target, J q, params string[] keys)
		{
			if (target == null)
				return Err(NoUnion);
			foreach (string k in keys)
				if (q.ContainsKey(k))
					target[k] = q[k];
			return Ok();
		}

		static int Swap(J a, J b)
		{
			object grade = b["role_grade"];
			b["role_grade"] = a["role_grade"];
			a["role_grade"] = grade;
			return I(a, "role_grade");
		}

		int Repute(J u)
		{
			return Sub(u, "members").Keys.Sum(uid => I(Player(uid), "achieve_point"));
		}

		// the empire as SetGuildInfo reads it, for the member t
		J UnionInfo(J u, J t)
		{
			J m = Member(u, t);
			return new J { { "union_id", u["union_id"] }, { "name", u["name"] }, { "role_grade", I(m, "role_grade") }, { "flag", I(u, "flag") },
				{ "restriction", I(u, "restriction") }, { "level", I(u, "level", 1) }, { "add_ts", L(m, "add_ts") }, { "contribute", I(m, "contribute") },
				{ "contributes", I(u, "contributes") }, { "last_contribute_ts", L(m, "last_contribute_ts") }, { "power_id", I(u, "power_id") },
				{ "skill", Sub(u, "skill").Select(kv => (object)new A { int.Parse(kv.Key), kv.Value }).ToList() },
				{ "shop", Sub(u, "shop").Select(kv => (object)new A { int.Parse(kv.Key), kv.Value }).ToList() } };
		}

		J UnionEntry(J u, int rank)
		{
			return new J { { "union_id", u["union_id"] }, { "rank", rank }, { "s_rank", -1 }, { "name", u["name"] }, { "repute", Repute(u) }, { "cur_num", Sub(u, "members").Count },
				{ "max_num", CfgI("union_max") }, { "flag", I(u, "flag") }, { "level", I(u, "level", 1) }, { "restriction", I(u, "restriction") } };
		}

		J Join(J u, J t, int grade)
		{
			Sub(u, "members")[S(t, "uid")] = new J { { "role_grade", grade }, { "add_ts", Now } };
			t["union_id"] = u["union_id"];
			Sub(t, "union_tasks").Remove("time");
			ChatNotice(u, grade == 4 ? 4 : 10, t, t);
			return new J(UnionInfo(u, t)) { ["ret"] = true };
		}

		void Leave(J u, J t)
		{
			J members = Sub(u, "members");
			bool leader = Job(t) == 4;
			members.Remove(S(t, "uid"));
			t["union_left_ts"] = Now;
			if (members.Count == 0)
				Root("unions").Remove(S(u, "union_id"));
			else if (leader)
				((J)members.Values.OrderByDescending(m => I((J)m, "role_grade")).First())["role_grade"] = 4;
		}

		bool CanJoin(J p)
		{
			return UnionOf(p) == null && L(p, "union_left_ts") + I(Table("GameSettingAssets"), "m_JoinEmpireInterval") <= Now;
		}

		J CreateUnion(J q, J p)
		{
			if (!CanJoin(p) || S(q, "name") == "" || Unions.Any(u => S(u, "name") == S(q, "name")))
				return Ok("ret", false);
			J union = new J { { "union_id", Guid.NewGuid().ToString("D").ToUpperInvariant() }, { "name", S(q, "name") }, { "flag", I(q, "flag") },
				{ "slogan", S(q, "slogan") }, { "restriction", I(q, "restriction") }, { "level", 1 }, { "star", 0 }, { "contributes", 0 }, { "power_id", I(q, "force") } };
			Root("unions")[(string)union["union_id"]] = union;
			return Join(union, p, 4);
		}

		// cmd: add (union_id), kick (kick_uid), quit, getMembers (union_id)
		J UnionOp(J q, J p)
		{
			J u = Get(Root("unions"), S(q, "union_id")) as J, mine = UnionOf(p), t = Player(S(q, "kick_uid"));
			switch (S(q, "cmd"))
			{
				case "add":
					return u != null && CanJoin(p) && I(u, "restriction") != -3 && I(u, "restriction") <= I(p, "achieve_point") && Sub(u, "members").Count < CfgI("union_max")
						? Join(u, p, 1) : Ok("ret", false);
				case "kick":
					if (mine == null || Member(mine, t) == null || Job(p) < 2 || Job(t) >= Job(p))
						return Ok("ret", false);
					ChatNotice(mine, 12, t, p);
					Leave(mine, t);
					return Ok("ret", true);
				case "quit":
					if (mine == null)
						return Ok("ret", false);
					ChatNotice(mine, 11, p, p);
					Leave(mine, p);
					return Ok("ret", true);
				case "getMembers":
					if (u == null)
						return Ok("ret", false);
					return Ok("ret", true, "repute", Repute(u), "max_num", CfgI("union_max"), "slogan", S(u, "slogan"), "restriction", I(u, "restriction"),
						"level", I(u, "level", 1), "star", I(u, "star"), "power_id", I(u, "power_id"), "power_score", I(u, "power_score"),
						"members", Sub(u, "members").Select(kv => (object)MemberEntry(Player(kv.Key), (J)kv.Value)).ToList());
			}
			return Err(NotFound);
		}

		static J MemberEntry(J t, J m)
		{
			return new J { { "uid", S(t, "uid") }, { "nickname", S(t, "nickname") }, { "exp", I(t, "exp") }, { "achieve_point", I(t, "achieve_point") },
				{ "status", L(t, "status") }, { "role_grade", I(m, "role_grade") }, { "send_solider_num", I(m, "send_solider_num") },
				{ "receive_solider_num", I(m, "receive_solider_num") }, { "star", I(t, "star") }, { "head", HeadOf(t) }, { "power_score", Convert.ToInt32(List(t, "medal").LastOrDefault() ?? 0) },
				{ "contribute", I(m, "contribute") } };
		}

		// the leader names co-leaders, elders and members; naming a new leader makes the old one co-leader
		J UpdateResponsibility(J q, J p)
		{
			J u = UnionOf(p), m = Member(u, Player(S(q, "member_uid")));
			int job = I(q, "rsp_val");
			if (m == null || job < 1 || job > 4 || Job(p) < 3 || Job(p) == 3 && job >= 3 || I(m, "role_grade") >= Job(p))
				return Err(ErrTaskNoJob);
			m["role_grade"] = job;
			ChatNotice(u, job, Player(S(q, "member_uid")), p);
			if (job == 4)
				Member(u, p)["role_grade"] = 3;
			return Ok();
		}

		J Castle(J t)
		{
			return Sub(t, "builds").Values.Cast<J>().FirstOrDefault(b => I(b, "build_type") == 13);
		}

		// soldier_data: [{avatar_id, level, num}] given to the castle of receive_id, a member of the same empire
		J SendSoldier(J q, J p)
		{
			J t = Player(S(q, "receive_id")), castle = Castle(t);
			A soldiers = Get(q, "soldier_data") as A ?? new A();
			int num = soldiers.OfType<J>().Sum(s => I(s, "num"));
			if (UnionOf(p) == null || UnionOf(p) != UnionOf(t) || castle == null || I(castle, "cur_vol") + num > I(castle, "total_vol"))
				return Ok("ret", false);
			List(castle, "solider_list").AddRange(soldiers);
			Add(castle, "cur_vol", num);
			Add(Member(UnionOf(p), p), "send_solider_num", num);
			Add(Member(UnionOf(t), t), "receive_solider_num", num);
			ChatSoldiersSent(p, t, S(q, "message_id"), soldiers, num);
			return Ok("ret", true);
		}

		// an invitation to the empire, as a mail of type 4; code_error 1: already in an empire, 2: cannot invite
		J SendUnionMessage(J q, J p)
		{
			J u = UnionOf(p), t = Player(S(q, "receive_id"));
			if (t != null && UnionOf(t) != null)
				return Ok("ret", false, "code_error", 1);
			if (u == null || t == null || Job(p) < 2 || I(u, "restriction") == -3)
				return Ok("ret", false, "code_error", 2);
			Mail(t, 4, "", null, "send_id", p["uid"], "send_name", S(p, "nickname"), "union_id", u["union_id"], "name", u["name"], "exp", I(p, "exp"), "flag", I(u, "flag"));
			ChatPush(o => o.Uid == S(t, "uid"), EventCode.SCINVITE, Typed("SCInvite", "KeyOpName", S(p, "nickname")));
			return Ok("ret", true);
		}

		// the 4 empire tasks of the day: id = task | difficulty << 16; the first two are open, the others are bought (state -2 = locked)
		J Tasks(J p)
		{
			J tasks = Sub(p, "union_tasks");
			if (L(tasks, "time") > Now)
				return tasks;
			tasks["time"] = (Now / 86400 + 1) * 86400;
			tasks["list"] = Enumerable.Range(0, 4).Select(i => (object)new J { { "id", NewTaskId() }, { "th", I(p, "town", 1) }, { "achieve", I(p, "achieve_point") },
				{ "change", 0 }, { "state", i < 2 ? 0 : -2 }, { "value", 0 }, { "nickname", "" } }).ToList();
			return tasks;
		}

		int NewTaskId()
		{
			A ids = new A(Each(Table("EmpireTask"), "m_TaskData").Select(t => t["m_Id"]));
			return (ids.Count == 0 ? Random.Shared.Next(1, 9) : Convert.ToInt32(ids[Random.Shared.Next(ids.Count)])) | Random.Shared.Next(1, 4) << 16;
		}

		J Task(J p, int index)
		{
			A list = List(Tasks(p), "list");
			return index >= 1 && index <= list.Count ? (J)list[index - 1] : null;
		}

		J ChangeTask(J q, J p)
		{
			J task = Task(p, I(q, "index"));
			if (UnionOf(p) == null)
				return Err(NoUnion);
			if (task == null)
				return Err(ErrTaskIndex);
			if (I(task, "state") == -2)
				return Err(ErrTaskUnpurchased);
			if (I(q, "change") != I(task, "change") + 1)
				return Err(ErrTaskChange, "change", I(task, "change"));
			if (!Pay(p, "gem", I(Table("EmpireTask"), "m_ChangeTaskDiamondValue") * I(q, "change")))
				return Err(ErrDiamond, "gem", p["gem"]);
			task["id"] = NewTaskId();
			task["change"] = I(q, "change");
			task["value"] = 0;
			task["state"] = 0;
			return Ok("gem", p["gem"]);
		}

		// type 1 gems, 2 empire stars at the prices of EmpireTask.asset; 3 gold, which the client takes itself and sends by api.cmdsCall
		J BuyTask(J q, J p)
		{
			J u = UnionOf(p), task = Task(p, I(q, "index")), before = Task(p, I(q, "index") - 1);
			int type = I(q, "type");
			if (u == null)
				return Err(NoUnion);
			if (task == null)
				return Err(ErrTaskIndex);
			if (I(task, "state") != -2)
				return Err(ErrTaskPurchased);
			if (before != null && I(before, "state") == -2)
				return Err(ErrTaskParent);
			if (type < 1 || type > 3)
				return Err(ErrTaskType);
			if (type == 2 && Job(p) < 3)
				return Err(ErrTaskNoJob);
			J price = Each(Table("EmpireTask"), "m_PurchaseData").ElementAt(I(q, "index") - 1);
			if (type == 2 ? !Pay(u, "star", I(price, "m_Pep")) : type == 1 && !Pay(p, "gem", I(price, "m_Diamond")))
				return type == 2 ? Err(ErrPopularity, "star", I(u, "star")) : Err(ErrDiamond, "gem", p["gem"]);
			task["state"] = 0;
			task["nickname"] = S(p, "nickname");
			if (type == 2)
				ChatUnionEvent(u, p, EventCode.SC_GUILD_RETASK, "SCGuildRetask", "buyIndex", I(q, "index"));
			return Ok("gem", p["gem"], "star", I(u, "star"), "gold", p["gold"]);
		}

		// tasks: [{index, id, value, claimed}]; a claimed task gives what its card shows from EmpireTask.asset: empire stars to the player and to the empire,
		// event score and gems
		J UpdateTask(J q, J p)
		{
			J u = UnionOf(p), r = Ok(), table = Table("EmpireTask");
			if (u == null)
				return Err(NoUnion);
			foreach (J t in Each(q, "tasks"))
			{
				J task = Task(p, I(t, "index"));
				if (task == null || I(task, "id") != I(t, "id"))
					return Err(ErrTaskIndex);
				if (I(task, "state") < 0)
					return Err(I(task, "state") == -2 ? ErrTaskUnpurchased : ErrTaskDisable);
				if (I(task, "state") == 2)
					return Err(ErrTaskClaimed);
				task["value"] = I(t, "value");
				if (t["claimed"] is bool claimed && claimed)
				{
					J difficulty = TaskDifficulty(table, I(task, "id"));
					int star = Convert.ToInt32(((A)table["m_RewardPep"])[I(difficulty, "m_Difficulty") - 1]);
					task["state"] = 2;
					r["star"] = Add(p, "star", star);
					r["empire_star"] = Add(u, "star", star);
					Add(p, "event_score", RewardScore(table, difficulty, I(task, "achieve")));
					r["gem"] = Add(p, "gem", I(difficulty, "m_RewardDiamond"));
				}
			}
			return r;
		}

		// the difficulty of the task id in the table (EmpireTaskPredefinedData.GetConfigData)
		static J TaskDifficulty(J table, int id)
		{
			return Each(table, "m_TaskData").Where(t => I(t, "m_Id") == (id & 0x7FF0FFFF)).SelectMany(t => Each(t, "m_DifficultyData")).FirstOrDefault(d => I(d, "m_Difficulty") == (id >> 16 & 0x0F));
		}

		// the event score of a task for the achievement points its player had when it came (EmpireTaskSingleData.RewardScore)
		static int RewardScore(J table, J difficulty, int honor)
		{
			A n = (A)table["m_IntFactor"], f = (A)table["m_SingleFactor"];
			float share = honor < Convert.ToInt32(n[6]) ? Convert.ToSingle(f[7])
				: honor < Convert.ToInt32(n[7]) ? (honor - Convert.ToInt32(n[6])) / Convert.ToInt32(n[5]) * Convert.ToSingle(f[8]) + Convert.ToSingle(f[7]) : 1f;
			return (int)Math.Floor(share * I(difficulty, "m_RewardScore"));
		}

		// -2 not enough empire stars, -11 no empire, -24 the level changed, -25 top level, -31 not the leader
		J UnionLevelUp(J q, J p)
		{
			J u = UnionOf(p);
			if (u == null)
				return Err(-11);
			if (Job(p) < 3)
				return Err(-31);
			if (I(q, "level") != I(u, "level", 1))
				return Err(-24, "level", I(u, "level", 1));
			if (I(u, "level", 1) >= CfgI("union_max_level"))
				return Err(-25);
			// the stars of EvtEmpireLevelup.LevelupPep: f0 L^2 + f1 L + f2 below level f3
			A f = List(Table("EmpireTask"), "m_LevelUpFactor");
			int level = I(u, "level", 1);
			if (!Pay(u, "star", Convert.ToInt32(f[0]) * level * level + Convert.ToInt32(f[1]) * level + Convert.ToInt32(f[2])))
				return Err(-2, "star", I(u, "star"));
			u["level"] = I(u, "level", 1) + 1;
			ChatUnionEvent(u, p, EventCode.SC_GUILD_LEVELUP, "SCGuildLevelup", "guildLevel", u["level"]);
			return Ok("level", u["level"], "star", u["star"]);
		}

		// gifts: {id, sender, rewards: {gem}, count, expiry, takers}; state 0 open, 1 taken by this player, 2 out of time
		J GiftEntry(J g, J p)
		{
			J sender = Player(S(g, "sender"));
			J e = new J { { "id", g["id"] }, { "rewards", g["rewards"] }, { "count", I(g, "count") }, { "expiry", L(g, "expiry") },
				{ "state", L(g, "expiry") <= Now ? 2 : List(g, "takers").Contains(S(p, "uid")) ? 1 : 0 } };
			if (sender != null)
				foreach (var kv in new J { { "name", S(sender, "nickname") }, { "head", HeadOf(sender) }, { "exp", I(sender, "exp") }, { "role", Job(sender) } })
					e[kv.Key] = kv.Value;
			return e;
		}

		J Gift(J p, int id)
		{
			return Each(UnionOf(p), "gifts").FirstOrDefault(g => I(g, "id") == id);
		}

		J DrawGift(J q, J p)
		{
			J g = Gift(p, I(q, "id"));
			if (g == null || I(GiftEntry(g, p), "state") != 0 || I(g, "count") <= 0)
				return Err(NotFound);
			List(g, "takers").Add(S(p, "uid"));
			Add(g, "count", -1);
			return Ok("gem", Add(p, "gem", I(Get(g, "rewards") as J, "gem")), "count", g["count"]);
		}

		// a technology's next level costs the empire's donations (EmpireTeckConfigData.GetNeedDonate with base level 1)
		J SkillLevelUp(J q, J p)
		{
			J u = UnionOf(p);
			int level = I(q, "level");
			int medal = level < 11 ? 1000 * level * level : 1500 * level * level + 18500;
			if (u == null || Job(p) < 3 || level != I(Sub(u, "skill"), S(q, "id")) + 1 || !Pay(u, "contributes", medal / 2))
				return Err(NotFound);
			Sub(u, "skill")[S(q, "id")] = level;
			return Ok("contributes", u["contributes"], "score", I(u, "power_score"));
		}

		// type 1 gold, 2 oil; the member's and the empire's donations grow by the value
		J Contribute(J q, J p)
		{
			J u = UnionOf(p);
			string res = I(q, "type") == 2 ? "oil" : "gold";
			if (u == null || I(q, "value") <= 0 || !Pay(p, res, I(q, "value")))
				return Err(NotFound);
			J m = Member(u, p);
			m["last_contribute_ts"] = Now;
			return Ok(res, p[res], "contribute", Add(m, "contribute", I(q, "value")), "contributes", Add(u, "contributes", I(q, "value")));
		}

		// the empire shop (ShopItems' m_EmpireShopItem: {contribute, unlock, items}; "union_shop": shop_code -> {num} bought at each unlock): unlocked by the leaders,
		// bought with the member's donations
		J UnionGoods(string code)
		{
			J e = Each(Table("ShopItems"), "m_EmpireShopItem").FirstOrDefault(x => sObjectIds.GetValueOrDefault(S(x, "m_Id"), -1).ToString() == code);
			return e == null ? null : new J { { "contribute", e["mBuyResNum"] }, { "unlock", e["mUnlockResNum"] }, { "num", I(CfgJ("union_shop", code), "num", 1) },
				{ "items", new A { new J { { "item_code", e["mItemCode"] }, { "num", e["mItemNum"] } } } } };
		}

		J UnionBuyItem(J q, J p)
		{
			J u = UnionOf(p), cfg = UnionGoods(S(q, "shop_code"));
			J m = Member(u, p);
			if (u == null || cfg == null || I(Sub(u, "shop"), S(q, "shop_code")) <= 0 || BagFree(p) < Each(cfg, "items").Count())
				return Err(NotFound);
			if (!Pay(m, "contribute", I(cfg, "contribute")))
				return Err(-5);
			J r = Ok("num", Add(Sub(u, "shop"), S(q, "shop_code"), -1), "contribute", m["contribute"]);
			Reward(p, cfg, r);
			return r;
		}

		J UnlockItem(J q, J p)
		{
			J u = UnionOf(p), cfg = UnionGoods(S(q, "shop_code"));
			if (u == null || cfg == null || Job(p) < 3 || !Pay(u, "contributes", I(cfg, "unlock")))
				return Err(NotFound);
			return Ok("num", Add(Sub(u, "shop"), S(q, "shop_code"), I(cfg, "num", 1)), "contributes", u["contributes"]);
		}
	}
}

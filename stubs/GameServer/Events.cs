// Stand-in for the game's server: timed rewards and events (event.*), achievements and tasks (mission.*) and the lantern riddles (item.answer);
// the events, their rewards and the riddles are the server's config ("welfares", "activities", "riddles", "sales"), the login and task rewards the game's tables.
using System;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		void AddEvents()
		{
			On("event.getNextAwardTime", (q, p) => Ok("player", NextWeek, "union", NextWeek, "league", NextWeek, "hero", (Now / 86400 + 1) * 86400));
			On("event.getWelfares", (q, p) => Ok("data", Configs("welfares").Select(w => (object)new J(Progress(p, "welfares", w)) { ["id"] = w["id"],
				["end_time"] = L(w, "end_time") - Now, ["reward_time"] = L(w, "reward_time") - Now, ["pay"] = I(w, "pay"), ["reset"] = I(w, "reset") }).ToList()));
			On("event.joinWelfare", (q, p) => Config("welfares", q) is J w && I(Progress(p, "welfares", w), "status") == -1 && Pay(p, "gem", I(w, "pay"))
				? Ok("gem", p["gem"], "status", Progress(p, "welfares", w)["status"] = 1) : Err(NotFound, "gem", p["gem"]));
			On("event.resetWelfare", (q, p) => Config("welfares", q) is J w && Pay(p, "gem", I(w, "reset"))
				? Ok("gem", p["gem"], "get_score", Progress(p, "welfares", w)["get_score"] = 0) : Err(NotFound, "gem", p["gem"]));
			On("event.getWelfareReward", (q, p) => Config("welfares", q) is J w && I(Progress(p, "welfares", w), "status") >= 0 && Tier(p, "welfares", w, "tiers") is J t
				? Ok("get_score", Progress(p, "welfares", w)["get_score"] = I(t, "score"), "data", Gains(p, t)) : Err(NotFound));
			On("event.getActivities", (q, p) => Ok("data", Configs("activities").Select(a => (object)new J(Progress(p, "activities", a)) { ["id"] = a["id"],
				["end_time"] = L(a, "end_time"), ["rank"] = ActivityRank(p, a), ["rank_status"] = I(Progress(p, "activities", a), "rank_taken"), ["rewards"] = RankReward(p, a),
				["chest"] = new J { ["scores"] = Each(a, "chests").Select(c => c["score"]).ToList(), ["nums"] = Each(a, "chests").Select(c => c["num"]).ToList() } }).ToList()));
			On("event.getActivityRange", ActivityRange);
			On("event.getActivityConfig", (q, p) => Config("activities", q) is J a ? Ok("id", a["id"], "data", List(a, "rewards")) : Err(NotFound));
			On("event.getLeadboardReward", LeadboardReward);
			On("event.getScoreReward", ScoreReward);
			On("event.getLoginReward", (q, p) => Ok("day", LoginDay(p) > 0 ? LoginDay(p) : I(Sub(p, "daily"), "day"), "time", L(Sub(p, "daily"), "time"),
				"interval", LoginDay(p) > 0 ? 0 : (Now / 86400 + 1) * 86400 - Now));
			On("event.receiveLoginReward", ReceiveLoginReward);
			On("event.getUnionReward", (q, p) => Ok("reward", Get(Cfg("union_reward") as J, "reward") ?? new A(), "reward_10", Get(Cfg("union_reward") as J, "reward_10") ?? new A(),
				"player_count", Players.Count(t => UnionOf(t) != null)));
			On("mission.getAchievements", (q, p) => Ok("ret", true, "data", Sub(p, "achievements").Values.ToList(), "sales", Cfg("sales") ?? new A()));
			On("mission.getMissionData", (q, p) => Ok("finish", S(p, "finish"), "data", Sub(p, "missions").Select(kv => (object)new J { { "id", int.Parse(kv.Key) }, { "value", kv.Value } }).ToList()));
			On("mission.setMission", SetMission);
			On("item.answer", Answer);
		}

		static long NextWeek
		{
			get { return ((Now / 86400 - 4) / 7 + 1) * 7 * 86400 + 4 * 86400; }
		}

		System.Collections.Generic.IEnumerable<J> Configs(string key)
		{
			return (Cfg(key) as A ?? new A()).OfType<J>();
		}

		J Config(string key, J q)
		{
			return Configs(key).FirstOrDefault(c => S(c, "id") == S(q, "id"));
		}

		// the player's progress in an event: {score, get_score, status (-1: not joined yet, an event that costs "pay" gems), rank_taken}
		static J Progress(J p, string key, J cfg)
		{
			J j = Sub(Sub(p, key), S(cfg, "id"));
			foreach (string k in new[] { "score", "get_score", "status" })
				if (!j.ContainsKey(k))
					j[k] = k == "status" && I(cfg, "pay") > 0 ? -1 : 0;
			return j;
		}

		// the next reward tier ({score, gem...}) that the player's score has reached
		static J Tier(J p, string key, J cfg, string tiers)
		{
			J pr = Progress(p, key, cfg);
			return Each(cfg, tiers).OrderBy(t => I(t, "score")).FirstOrDefault(t => I(t, "score") > I(pr, "get_score") && I(t, "score") <= I(pr, "score"));
		}

		// gives the reward and answers it as the event messages read it: {<resource>: amount, end: new total, items}
		J Gains(J p, J reward)
		{
			J totals = new J(), data = new J();
			Reward(p, reward, totals);
			foreach (string r in sResources)
				if (reward.ContainsKey(r))
				{
					data[r] = reward[r];
					data["end"] = totals[r];
				}
			if (Each(reward, "items").Any())
				data["items"] = totals["items"];
			return data;
		}

		int ActivityRank(J p, J a)
		{
			return 1 + Players.Count(t => I(Progress(t, "activities", a), "score") > I(Progress(p, "activities", a), "score"));
		}

		// "rewards": [{start, end, gem, event_score, item}] by rank
		J RankReward(J p, J a)
		{
			int rank = ActivityRank(p, a);
			return Each(a, "rewards").FirstOrDefault(r => I(r, "start") <= rank && rank <= I(r, "end"));
		}

		// id: an event's ranking of players; unid: the ranking of an empire's members; count: the player's rank
		J ActivityRange(J q, J p)
		{
			J a = q.ContainsKey("unid") ? Configs("activities").FirstOrDefault() : Config("activities", q);
			if (a == null)
				return Err(NotFound);
			var ranked = Players.Where(t => !q.ContainsKey("unid") || S(UnionOf(t), "union_id") == S(q, "unid")).OrderByDescending(t => I(Progress(t, "activities", a), "score")).ToList();
			return Ok("count", ranked.IndexOf(p) + 1, "data", ranked.Take(50).Select((t, i) => (object)new J(FriendEntry(t)) { ["rank"] = i + 1,
				["score"] = I(Progress(t, "activities", a), "score"), ["name"] = S(UnionOf(t), "name") }).ToList());
		}

		// while the event runs, once, when the score has reached the first chest: the rank's reward ("rewards" row) is mailed
		J LeadboardReward(J q, J p)
		{
			J a = Config("activities", q), pr = a == null ? null : Progress(p, "activities", a), t = a == null ? null : RankReward(p, a);
			if (t == null || L(a, "end_time") <= Now || I(pr, "rank_taken") != 0 || I(pr, "score") < I(Each(a, "chests").FirstOrDefault(), "score"))
				return Err(NotFound);
			pr["rank_taken"] = 1;
			Mail(p, 2, S(a, "id"), t);
			return Ok("id", a["id"]);
		}

		// one chest a claim while the event runs: "chests" [{score, num, the reward of each chest}]; get_score counts the chests opened
		J ScoreReward(J q, J p)
		{
			J a = Config("activities", q), pr = a == null ? null : Progress(p, "activities", a);
			J[] chests = Each(a, "chests").Where(c => I(c, "score") <= I(pr, "score")).SelectMany(c => Enumerable.Repeat(c, I(c, "num"))).ToArray();
			int opened = I(pr, "get_score");
			if (a == null || L(a, "end_time") <= Now || opened >= chests.Length)
				return Err(NotFound);
			pr["get_score"] = opened + 1;
			return Ok("id", a["id"], "data", Gains(p, chests[opened]), "left", chests.Length - opened - 1);
		}

		// the day whose reward is due today, DailyAssets' dailyCfgs[day - 1] (0: taken today); the days count on while the player comes back the next day
		int LoginDay(J p)
		{
			J daily = Sub(p, "daily");
			int days = List(Table("DailyAssets"), "dailyCfgs").Count;
			long last = L(daily, "time") / 86400, today = Now / 86400;
			return last == today || days == 0 ? 0 : last == today - 1 ? I(daily, "day") % days + 1 : 1;
		}

		J ReceiveLoginReward(J q, J p)
		{
			int day = LoginDay(p);
			if (day == 0)
				return Err(NotFound);
			Sub(p, "daily")["day"] = day;
			Sub(p, "daily")["time"] = Now;
			J reward = (J)List(Table("DailyAssets"), "dailyCfgs")[day - 1], r = Ok("day", day, "gold", I(reward, "gold"), "oil", I(reward, "oil"), "gem", I(reward, "gem"));
			J totals = new J();
			Reward(p, new J(reward) { ["items"] = I(reward, "item_num") > 0 ? new A { new J { { "item_code", reward["item_code"] }, { "num", reward["item_num"] } } } : new A() }, totals);
			r["items"] = totals["items"];
			return r;
		}

		// compelete_lv 0: progress; 1: the task's reward (its m_RewardData of gold, food, gems and red points and its m_Items in PredefTasks.asset), marked in "finish" (one character a task)
		J SetMission(J q, J p)
		{
			int id = I(q, "id");
			if (id <= 0)
				return Err(NotFound);
			if (I(q, "compelete_lv") == 0)
			{
				Sub(p, "missions")[id.ToString()] = I(q, "value");
				return Ok();
			}
			string finish = S(p, "finish").PadRight(id, '0');
			if (finish[id - 1] == '1')
				return Err(NotFound);
			p["finish"] = finish.Substring(0, id - 1) + "1" + finish.Substring(id);
			J r = Ok(), task = Table("PredefTasks").Where(kv => kv.Key.StartsWith("m_Data")).SelectMany(kv => (A)kv.Value).OfType<J>().FirstOrDefault(t => I(t, "m_Id") == id);
			J reward = new J { { "items", Each(task, "m_Items").Select(it => (object)new J { { "item_code", it["m_Code"] }, { "num", it["m_Count"] } }).ToList() } };
			A rw = List(task, "m_RewardData");
			for (int i = 0; i < rw.Count; i++)
				if (Convert.ToInt32(rw[i]) > 0)
					reward[new[] { "gold", "oil", "gem", "event_score" }[i]] = rw[i];
			Reward(p, reward, r);
			return r;
		}

		// "riddles": id -> {question, answers (none: a fill-in riddle), answer, event_score, items}, one handed out by a lantern (item.useItem);
		// -1 not the player's riddle, -2 bag full, -3 wrong (the lantern's riddle is spent)
		J Answer(J q, J p)
		{
			J riddle = CfgJ("riddles", S(q, "id"));
			if (riddle == null || S(p, "riddle") != S(q, "id"))
				return Err(-1);
			if (BagFree(p) < Each(riddle, "items").Count())
				return Err(-2);
			p.Remove("riddle");
			if (!S(riddle, "answer").Equals(S(q, "answer").Trim(), StringComparison.OrdinalIgnoreCase))
				return Err(-3);
			List(p, "answered").Add(S(q, "id"));
			J r = Ok();
			Reward(p, riddle, r);
			if (riddle.ContainsKey("event_score"))
				r["score"] = I(riddle, "event_score");
			return r;
		}
	}
}

// Stand-in for the game's server: the player's base (buildings, layouts, shields), heroes and the shared helpers for resources and items.
using System;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		static readonly string[] sResources = { "gem", "gold", "oil", "event_score" };

		void AddBase()
		{
			On("api.setBuildDatas", (q, p) => PutBuilds(Target(q, p), Get(q, "build_list") as A) ? Ok() : Err(NotFound));
			On("api.deleteBuilds", (q, p) => PutBuilds(Target(q, p), null, Get(q, "build_ids") as A) ? Ok() : Err(NotFound));
			On("api.setAndDeleteBuildDatas", (q, p) => PutBuilds(p, Get(q, "build_list") as A, Get(q, "build_ids") as A) ? Ok() : Err(NotFound));
			On("setting.uploadMapData", (q, p) => PutBuilds(p, Get(q, "map") as A, Sub(p, "builds").Keys.ToList<object>()) ? Ok() : Err(NotFound));
			On("api.changeShield", (q, p) => Target(q, p) is J t ? Ok("shield_end_time", t["shield_end_time"] = L(q, "timestamp")) : Err(NotFound));
			On("api.setLayout", SetLayout);
			On("api.getLayout", (q, p) => Layout(p, Get(q, "li")) is J l ? Ok("layout", l["layout"], "hpos", l["hpos"]) : Err(NotFound));
			On("api.speedup", Speedup);
			On("api.setSkill", SetSkill);
			On("api.unlockHero", (q, p) => Hero(p, I(q, "hero_id")) == null && TakeItem(p, S(q, "item_guid"), Souls(0)) is J item
				? Ok("item", item, "hero", PutHero(p, new J { { "hero_id", I(q, "hero_id") }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 },
					{ "hp", 0 }, { "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 }, { "pvp_pos", -1 }, { "pvp_id", 0 } }))
				: Err(NotFound));
			On("api.updateHeroStar", (q, p) => Hero(p, I(q, "hero_id")) is J h && I(h, "star") < 10 * (sHeroSouls.Length - 1) && TakeItem(p, S(q, "item_guid"), Souls(I(h, "star") + 1)) is J item
				? Ok("item", item, "star", Add(h, "star", 1)) : Err(NotFound));
			On("api.rewardOnline", RewardOnline);
			On("api.useScore", (q, p) => Pay(p, "event_score", I(q, "score")) ? Ok("score", p["event_score"]) : Err(NotFound, "score", p["event_score"]));
		}

		J Target(J q, J p)
		{
			return q.ContainsKey("uid") ? Player(S(q, "uid")) : p;
		}

		// buildings are kept as the client sends them, keyed by build_id; positions lie on the 44x44 map (-1 = not placed)
		static bool PutBuilds(J owner, A list, A deleteIds = null)
		{
			if (owner == null || list != null && list.Any(o => !(o is J b) || !b.ContainsKey("build_type") || I(b, "position", -1) < -1 || I(b, "position", -1) > 1935))
				return false;
			J builds = Sub(owner, "builds");
			foreach (object id in deleteIds ?? new A())
				builds.Remove(Convert.ToString(id));
			foreach (J b in list ?? new A())
				builds[S(b, "build_id")] = b;
			return true;
		}

		// li: layout number; layout: build_id -> position; hpos: hero_id -> position
		J SetLayout(J q, J p)
		{
			J layout = Get(q, "layout") as J, builds = Sub(p, "builds");
			if (I(q, "li", -1) < 0 || layout == null)
				return Err(-1);
			if (layout.Keys.Any(id => !builds.ContainsKey(id)))
				return Err(-2);
			if (layout.Values.Any(pos => Convert.ToInt32(pos) < -1 || Convert.ToInt32(pos) > 1935))
				return Err(-3);
			Sub(p, "layouts")[S(q, "li")] = new J { { "layout", layout }, { "hpos", Get(q, "hpos") as J ?? new J() } };
			return Ok();
		}

		// type 1 boosts the barracks ("as"), 2 the temple ("bs"); -3 = an ongoing boost was extended
		J Speedup(J q, J p)
		{
			J tr = Sub(p, "tr");
			string key = I(q, "type") == 2 ? "bs" : "as";
			long end = L(tr, key);
			if (!Pay(p, "gem", CfgI("speedup_gem")))
				return Err(NoGem, "gem", p["gem"]);
			tr[key] = Math.Max(end, Now) + CfgI("speedup_time");
			return Err(end > Now ? -3 : 0, "end", tr[key], "gem", p["gem"]);
		}

		J SetSkill(J q, J p)
		{
			J skill = Sub(p, "skill");
			A use = Get(q, "skill_list") as A ?? new A();
			if (use.Any(c => !List(skill, "skills").OfType<A>().Any(s => Convert.ToString(s[0]) == Convert.ToString(c)) && !Each(p, "items").Any(it => S(it, "item_code") == Convert.ToString(c))))
				return Err(NotFound);
			skill["use"] = use;
			return Ok();
		}

		// online: [reward step, seconds online before the session, session start]; stage n needs the n-th bounsTime of GameSettingAssets' onlineBounsData online
		J RewardOnline(J q, J p)
		{
			A online = List(p, "online"), steps = List(Table("GameSettingAssets"), "onlineBounsData");
			int stage = I(q, "stage"), step = Convert.ToInt32(online[0]);
			if (stage != step + 1 || stage > steps.Count || Convert.ToInt64(online[1]) + Now - Convert.ToInt64(online[2]) < I((J)steps[stage - 1], "bounsTime"))
				return Err(NotFound);
			online[0] = stage;
			return Ok("gem", Add(p, "gem", I((J)steps[stage - 1], "bounsGem")));
		}

		// the player that a device's login (through the passport of its token) reaches, made when missing: a host or a test gives it buildings, items or heroes
		public J PlayerOf(string device)
		{
			lock (m_State)
			{
				J passports = Root("passports");
				if (!passports.ContainsKey(device))
					passports[device] = NewId();
				return Player(S(Root("devices"), S(passports, device))) ?? NewPlayer(S(passports, device), 1);
			}
		}

		// a hero's souls: to unlock it, then for each step of its four stars of ten steps
		static readonly int[] sHeroSouls = { 10, 5, 10, 15, 20 };

		static int Souls(int star)
		{
			return sHeroSouls[star == 0 ? 0 : 1 + (star - 1) / 10];
		}

		static J Hero(J p, int id)
		{
			return Each(p, "hero_list").FirstOrDefault(h => I(h, "hero_id") == id);
		}

		static J PutHero(J p, J hero)
		{
			J h = Hero(p, I(hero, "hero_id"));
			if (h == null)
				List(p, "hero_list").Add(h = new J());
			foreach (var kv in hero)
				h[kv.Key] = kv.Value;
			return h;
		}

		static bool Pay(J p, string resource, int cost)
		{
			if (cost < 0 || I(p, resource) < cost)
				return false;
			Add(p, resource, -cost);
			return true;
		}

		// gives a reward {gem, gold, oil, event_score, items: [{item_code, stack|num, level}]}; the answer gets the new totals and the items
		void Reward(J p, J reward, J answer)
		{
			foreach (string r in sResources)
				if (reward != null && reward.ContainsKey(r))
					answer[r] = Add(p, r, I(reward, r));
			A items = List(answer, "items");
			foreach (J it in Each(reward, "items"))
				items.Add(AddItem(p, S(it, "item_code"), I(it, "stack", I(it, "num", 1)), I(it, "level")));
		}

		// a bag stack of the item takes them while it stays within the item's max_stack in ItemAssets.asset (1 when not there)
		J AddItem(J p, string code, int stack, int level = 0)
		{
			J item = Each(p, "items").FirstOrDefault(it => S(it, "item_code") == code && I(it, "place") == 0 && I(it, "stack") + stack <= I(ItemCfg(code), "max_stack", 1));
			if (item != null)
				Add(item, "stack", stack);
			else
				List(p, "items").Add(item = new J { { "item_guid", NewId() }, { "item_code", code }, { "level", level }, { "exp", 0 }, { "isNew", true }, { "place", 0 }, { "position", 0 }, { "stack", stack } });
			return item;
		}

		static J FindItem(J p, string guid)
		{
			return Each(p, "items").FirstOrDefault(it => S(it, "item_guid") == guid);
		}

		// takes n from the item's stack; the item goes when its stack is empty; answers the item as it is left (null: not enough)
		static J TakeItem(J p, string guid, int n)
		{
			J item = FindItem(p, guid);
			if (item == null || I(item, "stack") < n)
				return null;
			if (Add(item, "stack", -n) <= 0)
				List(p, "items").Remove(item);
			return item;
		}

		static int BagFree(J p)
		{
			return I(p, "capacity") - Each(p, "items").Count(it => I(it, "place") == 0);
		}
	}
}

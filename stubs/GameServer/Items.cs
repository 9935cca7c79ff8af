// Stand-in for the game's server: the bag (item.*) and the shop (shop.*); prices and items come from the game's tables, gift contents from the server's config.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		void AddItems()
		{
			// the next cells cost 10 gems below ItemAssets' cellGem cells, then 50 for every cellGem cells held, up to its maxCapacity
			On("item.buyBag", (q, p) => I(p, "capacity") >= I(Table("ItemAssets"), "maxCapacity") || !Pay(p, "gem", I(p, "capacity") < I(Table("ItemAssets"), "cellGem") ? 10 : I(p, "capacity") / I(Table("ItemAssets"), "cellGem") * 50)
				? Err(NoGem, "gem", p["gem"], "capacity", p["capacity"]) : Ok("gem", p["gem"], "capacity", Add(p, "capacity", CfgI("bag_step"))));
			On("item.clearItems", (q, p) => { foreach (J it in Each(p, "items")) it["isNew"] = false; return Ok(); });
			On("item.dropItems", (q, p) => Each(p, "items").FirstOrDefault(it => S(it, "item_code") == S(q, "item_code") && I(it, "stack") >= I(q, "num", 1)) is J item
				? Ok("item", TakeItem(p, S(item, "item_guid"), I(q, "num", 1))) : Err(NotFound));
			On("item.compoundItemV4", Compound);
			On("item.enhanceItemV2", Enhance);
			On("item.decomposeItemsV2", Decompose);
			On("item.moveItems", MoveItems);
			On("item.moveEquipItem", MoveItems);
			On("item.useItem", UseItem);
			// place 0/1 <-> 8/9: locked items stay in the bag or on the hero but cannot be dropped or used as material
			On("item.lockItem", (q, p) => FindItem(p, S(q, "item_guid")) is J it && I(it, "place") % 8 <= 1 ? Ok("place", it["place"] = I(it, "place") ^ 8) : Err(NotFound));
			On("item.smashItem", (q, p) => FindItem(p, S(q, "item_guid")) is J it && I(it, "place") == 0 && List(p, "items").Remove(it) ? Ok() : Err(NotFound));
			On("item.getOpenGiftsCount", (q, p) => Ok("count", I(Sub(p, "gifts_opened"), (Now / 86400).ToString())));
			On("shop.getItems", (q, p) => Ok("ret", true, "items", Sub(p, "shop").Select(kv => new J { { "shop_code", int.Parse(kv.Key) }, { "last_buy_time", kv.Value } }).ToList<object>()));
			On("shop.getItemsByType", (q, p) => Ok("data", Each(p, "items").Where(it => CfgJ("item_types", S(q, "item_type")) is J t && t.ContainsKey(S(it, "item_code")))
				.GroupBy(it => S(it, "item_code")).Select(g => new J { { "item_code", g.Key }, { "num", g.Sum(it => I(it, "stack")) } }).ToList<object>()));
			On("shop.buyItem", (q, p) => { J r = Ok(); r["code"] = BuyShop(p, I(q, "shop_code"), Math.Max(1, I(q, "num")), r); return r; });
		}

		static readonly J sPurchase = new J { { "Gem", "gem" }, { "Gold", "gold" }, { "Food", "oil" }, { "Red", "event_score" }, { "Medal", "medal" } };

		// the goods of a shop code as ShopItems.asset sells them: {gem|gold|oil|event_score|medal: price, items: [...], give_shield: seconds} of its shield, market gift,
		// or red point or medal exchange (the items of the exchange's gift); the config's "shop" entry adds what the table leaves out
		J Goods(string code)
		{
			J t = Table("ShopItems"), g = new J(CfgJ("shop", code) ?? new J());
			Func<string, string, J> entry = (list, id) => Each(t, list).FirstOrDefault(e => sObjectIds.GetValueOrDefault(S(e, id), -1).ToString() == code);
			J shield = entry("m_Shield", "m_Id"), exchange = entry("m_Exchange", "mShopId") ?? entry("m_ExchangeMedal", "mShopId");
			J gift = exchange == null ? entry("m_Gifts", "m_Id") : Each(t, "m_Gifts").FirstOrDefault(e => S(e, "m_Id") == S(exchange, "m_Id"));
			if (shield != null)
			{
				g["gem"] = shield["m_Out"];
				g["give_shield"] = shield["m_Remain"];
			}
			if (exchange != null)
				g[entry("m_Exchange", "mShopId") != null ? "event_score" : "medal"] = exchange["mCrystalNum"];
			else if (gift != null)
				g[(string)sPurchase[S(gift, "price_type")]] = gift["price"];
			if (gift != null)
				g["items"] = new A { new J { { "item_code", gift["item_code"] }, { "num", gift["num"] } } };
			return g.Count == 0 ? null : g;
		}

		// -5 = not enough, -1 = unknown or bag full
		int BuyShop(J p, int code, int num, J answer)
		{
			J price = Goods(code.ToString());
			if (price == null || BagFree(p) < Each(price, "items").Count() * num)
				return NotFound;
			if (Charge(p, price, num, answer) != 0)
				return -5;
			if (price.ContainsKey("shield"))
				p["shield_end_time"] = Math.Max(L(p, "shield_end_time"), Now) + L(price, "shield");
			for (int i = 0; i < num; i++)
				Reward(p, new J { { "items", Get(price, "items") } }, answer);
			Sub(p, "shop")[code.ToString()] = Now;
			return 0;
		}

		static int Charge(J p, J price, int num, J answer)
		{
			A medal = List(p, "medal");
			if (sResources.Any(r => I(price, r) * num > I(p, r)) || I(price, "medal") > 0 && (medal.Count == 0 || I(price, "medal") * num > Convert.ToInt32(medal[0])))
				return -5;
			foreach (string r in sResources)
				if (price.ContainsKey(r))
					answer[r] = Add(p, r, -I(price, r) * num);
			if (I(price, "medal") > 0)
				answer["medal"] = medal[0] = Convert.ToInt32(medal[0]) - I(price, "medal") * num;
			return 0;
		}

		// iron of an equipment (its quality's decompose_base and enhance_cfg number in ItemAssets.asset: base, per level): what decomposing or melting it gives back
		int IronCfg(J it, int i)
		{
			J rate = Each(Table("ItemAssets"), "qualityRates").FirstOrDefault(r => S(r, "quality") == S(ItemCfg(S(it, "item_code")), "quality"));
			return rate == null ? 1 : i == 0 ? I(rate, "decompose_base") : I(Sub(rate, "enhance_cfg"), "number");
		}

		int Iron(J it)
		{
			int lv = I(it, "level");
			return IronCfg(it, 0) + IronCfg(it, 1) * lv * (lv + 1) / 2 + I(it, "exp");
		}

		// takes n iron from the bag's stacks; answers the stacks as they are left (null: not enough)
		List<J> TakeIron(J p, int n)
		{
			List<J> stacks = Each(p, "items").Where(it => S(it, "item_code") == CfgS("iron") && I(it, "place") == 0).ToList();
			if (stacks.Sum(it => I(it, "stack")) < n)
				return null;
			List<J> used = new List<J>();
			foreach (J it in stacks.TakeWhile(it => n > 0))
			{
				int k = Math.Min(n, I(it, "stack"));
				n -= k;
				used.Add(TakeItem(p, S(it, "item_guid"), k));
			}
			return used;
		}

		List<J> Items(J p, object guids)
		{
			List<J> items = (guids as A ?? new A()).Select(g => FindItem(p, Convert.ToString(g))).ToList();
			return items.Count == 0 || items.Any(it => it == null) ? null : items;
		}

		// item_guid melts the items of item_list (bag items only) and the given iron: 80% of their iron goes to its experience,
		// level n -> n+1 costs (n+1) times its per-level iron
		J Compound(J q, J p)
		{
			J target = FindItem(p, S(q, "item_guid"));
			List<J> used = Items(p, Get(q, "item_list")) ?? new List<J>();
			if (target == null || used.Any(u => u == target || I(u, "place") != 0))
				return Err(NotFound);
			List<J> iron = TakeIron(p, I(q, "iron"));
			if (iron == null)
				return Err(-5);
			int exp = (int)((used.Sum(Iron) + I(q, "iron")) * 0.8f) + I(target, "exp");
			int lv = I(target, "level");
			for (int need; exp >= (need = IronCfg(target, 1) * (lv + 1)); lv++)
				exp -= need;
			target["level"] = lv;
			target["exp"] = exp;
			foreach (J u in used)
				List(p, "items").Remove(u);
			return Ok("item", target, "use", used.Select(u => new J(u) { ["stack"] = 0 }).Concat(iron).ToList<object>());
		}

		// the items are enhanced for "enhance_time" seconds; each costs its level times a tenth of its per-level iron plus its base iron
		J Enhance(J q, J p)
		{
			List<J> items = Items(p, Get(q, "item_guids"));
			if (items == null || items.Any(it => L(it, "rif") > Now))
				return Err(NotFound);
			List<J> iron = TakeIron(p, items.Sum(it => (int)Math.Round(I(it, "level") * IronCfg(it, 1) * 0.1f + IronCfg(it, 0))));
			if (iron == null)
				return Err(-5);
			foreach (J it in items)
				it["rif"] = Now + CfgI("enhance_time");
			return Ok("items", items, "use_items", iron);
		}

		// decomposed bag items give back 80% of their iron
		J Decompose(J q, J p)
		{
			List<J> items = Items(p, Get(q, "item_guids"));
			if (items == null || items.Any(it => I(it, "place") != 0))
				return Err(NotFound);
			int num = (int)(items.Sum(Iron) * 0.8f);
			foreach (J u in items)
				List(p, "items").Remove(u);
			J r = Ok("use_items", items.Select(u => new J(u) { ["stack"] = 0 }).ToList<object>(), "item_codes", new A { new J { { "item_code", CfgS("iron") }, { "num", num } } });
			J stack = Each(p, "items").FirstOrDefault(it => S(it, "item_code") == CfgS("iron") && I(it, "place") == 0);
			if (num > 0 && stack != null)
				Add(stack, "stack", num);
			if (num > 0)
				List(r, "items").Add(stack ?? AddItem(p, CfgS("iron"), num));
			return r;
		}

		// items: the moved items with their new place and position; target_id: the hero (or building) they are equipped on
		J MoveItems(J q, J p)
		{
			foreach (J it in Each(q, "items"))
			{
				J item = FindItem(p, S(it, "item_guid"));
				if (item == null)
					return Err(NotFound);
				item["place"] = I(it, "place");
				item["position"] = q.ContainsKey("target_id") && I(it, "place") % 8 == 1 ? I(q, "target_id") : I(it, "position");
			}
			return Ok();
		}

		// one of the item is used; a consumable gives the resources of its effects in ItemAssets.asset;
		// a gift gives its configured contents ("gifts": item_code -> reward); type 9 brings a hero's recovery start
		// back by the recovery item's seconds (its hero_blood effect);
		// type 2 brings a building's upgrade end forward by the speed-up item's seconds (its build_time effect);
		// type 7 sets the nickname the rename item (its change_name effect) carries in args
		J UseItem(J q, J p)
		{
			J item = FindItem(p, S(q, "item_guid"));
			J gift = item == null ? null : CfgJ("gifts", S(item, "item_code"));
			J build = I(q, "type") == 2 ? Get(Sub(p, "builds"), S(q, "target_id")) as J : null;
			J hero = I(q, "type") == 9 ? Hero(p, I(q, "target_id")) : null;
			int speedup = item == null ? 0 : Effect(S(item, "item_code"), "build_time");
			int n = gift == null ? 1 : Math.Max(1, I(q, "num")), today = I(Sub(p, "gifts_opened"), (Now / 86400).ToString());
			if (item == null || I(item, "stack") < n || I(q, "type") == 2 && (build == null || speedup <= 0) || I(q, "type") == 9 && (hero == null || Effect(S(item, "item_code"), "hero_blood") <= 0)
				|| I(q, "type") == 7 && (Effect(S(item, "item_code"), "change_name") <= 0 || !(Get(q, "args") is A { Count: > 0 })) || n * (gift != null && gift.ContainsKey("loot") ? 1 : Each(gift, "items").Count()) > BagFree(p) + (I(item, "stack") == n ? 1 : 0))
				return Err(NotFound);
			string riddle = I(q, "type") == 13 ? (Cfg("riddles") as J ?? new J()).Keys.FirstOrDefault(k => !List(p, "answered").Contains(k)) : null;
			if (I(q, "type") == 13 && riddle == null)
				return Err(-5);
			if (gift != null && today + n > I(Table("GameSettingAssets"), "GiftMaxPerDay"))
				return Err(-100);
			J r = Ok("item", TakeItem(p, S(item, "item_guid"), n));
			if (build != null)
				r["update_end_time"] = build["update_end_time"] = Math.Max(Now, L(build, "update_end_time") - speedup);
			if (riddle != null)
			{
				p["riddle"] = r["id"] = riddle;
				r["question"] = CfgJ("riddles", riddle)["question"];
				r["answers"] = Get(CfgJ("riddles", riddle), "answers");
			}
			if (I(q, "type") == 7)
				p["nickname"] = Convert.ToString(((A)q["args"])[0]);
			if (hero != null)
				r["recover_start_time"] = hero["recover_start_time"] = L(hero, "recover_start_time") - Effect(S(item, "item_code"), "hero_blood");
			for (int i = 0; i < n; i++)
				Reward(p, Loot(gift) ?? Each(ItemCfg(S(item, "item_code")), "effects").Where(e => sResources.Contains(S(e, "att"))).ToDictionary(e => S(e, "att"), e => e["val"]), r);
			if (gift != null)
				Add(Sub(p, "gifts_opened"), (Now / 86400).ToString(), n);
			r["gain_items"] = r["items"];
			return r;
		}

		// a lottery gift ("loot": [{item_code, rate}]) gives one of its items, drawn by rate; at most GiftMaxPerDay gifts are opened a day
		static J Loot(J gift)
		{
			if (gift == null || !gift.ContainsKey("loot"))
				return gift;
			int roll = Random.Shared.Next(Each(gift, "loot").Sum(l => I(l, "rate")));
			return new J { { "items", new A { Each(gift, "loot").First(l => (roll -= I(l, "rate")) < 0) } } };
		}
	}
}

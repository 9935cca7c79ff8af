// Stand-in for the game's server: the bag (item.*) and the shop (shop.*); prices and gift contents come from the server's config.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		void AddItems()
		{
			On("item.buyBag", (q, p) => I(p, "capacity") >= CfgI("bag_max") || !Pay(p, "gem", CfgI("bag_gem"))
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

		// the shop config: shop_code -> {gem|gold|oil|event_score|medal: price, items: [...], shield: seconds}; -5 = not enough, -1 = unknown or bag full
		int BuyShop(J p, int code, int num, J answer)
		{
			J price = CfgJ("shop", code.ToString());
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

		// item_guid takes the items of item_list (and the iron) as experience: 100 per level
		J Compound(J q, J p)
		{
			J target = FindItem(p, S(q, "item_guid"));
			List<J> used = (Get(q, "item_list") as A ?? new A()).Select(g => FindItem(p, Convert.ToString(g))).ToList();
			if (target == null || used.Any(u => u == null || u == target))
				return Err(NotFound);
			foreach (J u in used)
				List(p, "items").Remove(u);
			int exp = Add(target, "exp", I(q, "iron") + used.Sum(u => (I(u, "level") + 1) * I(u, "stack")) * 10);
			target["level"] = Math.Max(I(target, "level"), exp / 100);
			return Ok("item", target, "use", used);
		}

		// the first item is enhanced by one level for each further item it takes
		J Enhance(J q, J p)
		{
			List<J> items = (Get(q, "item_guids") as A ?? new A()).Select(g => FindItem(p, Convert.ToString(g))).ToList();
			if (items.Count == 0 || items.Any(it => it == null))
				return Err(NotFound);
			foreach (J u in items.Skip(1))
				List(p, "items").Remove(u);
			Add(items[0], "level", Math.Max(1, items.Count - 1));
			return Ok("items", new A { items[0] }, "use_items", items.Skip(1).ToList());
		}

		// decomposed items give the configured material ("decompose_item"), one per level plus one, per stack
		J Decompose(J q, J p)
		{
			List<J> items = (Get(q, "item_guids") as A ?? new A()).Select(g => FindItem(p, Convert.ToString(g))).ToList();
			if (items.Count == 0 || items.Any(it => it == null))
				return Err(NotFound);
			foreach (J u in items)
				List(p, "items").Remove(u);
			J r = Ok("use_items", items, "item_codes", new A());
			int num = items.Sum(u => (I(u, "level") + 1) * I(u, "stack"));
			if (CfgS("decompose_item") != "")
			{
				AddItem(p, CfgS("decompose_item"), num);
				List(r, "item_codes").Add(new J { { "item_code", CfgS("decompose_item") }, { "num", num } });
			}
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
				item["position"] = q.ContainsKey("target_id") && I(it, "place") != 0 ? I(q, "target_id") : I(it, "position");
			}
			return Ok();
		}

		// one of the item is used; a gift gives its configured contents ("gifts": item_code -> reward); type 9 brings a hero's recovery start
		// back by the recovery item's seconds ("item_recover": item_code -> seconds);
		// type 2 brings a building's upgrade end forward by the speed-up item's seconds ("item_speedup": item_code -> seconds)
		J UseItem(J q, J p)
		{
			J item = FindItem(p, S(q, "item_guid"));
			J gift = item == null ? null : CfgJ("gifts", S(item, "item_code"));
			J build = I(q, "type") == 2 ? Get(Sub(p, "builds"), S(q, "target_id")) as J : null;
			J hero = I(q, "type") == 9 ? Hero(p, I(q, "target_id")) : null;
			int speedup = item == null ? 0 : I(Cfg("item_speedup") as J, S(item, "item_code"));
			if (item == null || I(q, "type") == 2 && (build == null || speedup <= 0) || I(q, "type") == 9 && (hero == null || I(Cfg("item_recover") as J, S(item, "item_code")) <= 0) || Each(gift, "items").Count() > BagFree(p) + (I(item, "stack") == 1 ? 1 : 0))
				return Err(NotFound);
			J r = Ok("item", TakeItem(p, S(item, "item_guid"), 1));
			if (build != null)
				r["update_end_time"] = build["update_end_time"] = Math.Max(Now, L(build, "update_end_time") - speedup);
			if (hero != null)
				r["recover_start_time"] = hero["recover_start_time"] = L(hero, "recover_start_time") - I(Cfg("item_recover") as J, S(item, "item_code"));
			Reward(p, gift, r);
			if (gift != null)
				Add(Sub(p, "gifts_opened"), (Now / 86400).ToString(), 1);
			r["gain_items"] = r["items"];
			return r;
		}
	}
}

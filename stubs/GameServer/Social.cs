// Stand-in for the game's server: mails (message.*), friends and heads (invite.*), gifts between players and feedback reports (report.*).
using System;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// mail attachments: 400 gems, 401 gold, 402 oil, 403 event score (EFObjectID.GID_*)
		static readonly string[] sAttach = { "gem", "gold", "oil", "event_score" };

		void AddSocial()
		{
			On("message.getUserMessages", (q, p) => Ok("ret", true, "data", List(p, "mails")));
			On("message.readMessages", ReadMessages);
			On("invite.getFriends", (q, p) => Ok("fmt", I(p, "fmt"), "invite_code", S(p, "invite_code"), "reqc", Sub(p, "requests").Count,
				"friends", List(p, "friends").Select(uid => (object)FriendEntry(Player((string)uid))).ToList(),
				"invite", S(p, "invite_code") + "#" + string.Join("|", List(p, "friends").Select(uid => uid + ":" + S(Player((string)uid), "nickname")))));
			On("invite.getRequests", (q, p) => Ok("requests", Sub(p, "requests").Select(kv => (object)new J(FriendEntry(Player(kv.Key))) { ["time"] = kv.Value }).ToList()));
			On("invite.addFriend", AddFriend);
			On("invite.removeFriend", (q, p) => Player(S(q, "friend_uid")) is J t && List(p, "friends").Remove(t["uid"]) && List(t, "friends").Remove(p["uid"]) ? Ok() : Err(NotFound));
			On("invite.requestOp", RequestOp);
			// the normal heads (30xx) are free; the others once unlocked
			On("invite.setHead", (q, p) => I(q, "id") / 100 == 30 || List(Sub(p, "head"), "ids").Any(id => Convert.ToInt32(id) == I(q, "id")) ? Ok("id", Sub(p, "head")["id"] = I(q, "id")) : Err(NotFound));
			On("invite.unlockHead", UnlockHead);
			On("invite.getGift", GetGiftCode);
			On("shop.sendGift", SendGift);
			Open("report.getReports", (q, p) => Ok("ret", true, "reports", RootA("reports").OfType<J>().Where(r => S(r, "device_id") == S(q, "device_id")).ToList<object>()));
			Open("report.send", (q, p) => { RootA("reports").Add(new J(q.Where(kv => kv.Key[0] != '_' && kv.Key != "api_name")) { ["id"] = NewId(), ["deal_result"] = "", ["send_ts"] = Now }); return Ok(); });
		}

		// msg_type 2 system gift, 3 reward, 4 empire invitation; attach: [{id, num}], items: the items given with it
		void Mail(J t, int type, string content, J reward, params object[] pairs)
		{
			J mail = Ok(pairs);
			mail.Remove("code");
			mail["msg_guid"] = NewId();
			mail["msg_type"] = type;
			mail["sent_ts"] = Now;
			mail["reward_reason"] = "";
			mail["content"] = content;
			mail["attach"] = sAttach.Where(r => I(reward, r) > 0).Select(r => (object)new J { { "id", 400 + Array.IndexOf(sAttach, r) }, { "num", I(reward, r) } }).ToList();
			mail["items"] = Each(reward, "items").Select(it => (object)new J(it) { ["item_guid"] = NewId() }).ToList();
			List(t, "mails").Add(mail);
		}

		// the mails' attachments are collected (a shield of the shop adds its seconds to the shield) and the mails go; return 1 = collected
		J ReadMessages(J q, J p)
		{
			A ids = Get(q, "ids") as A ?? new A();
			J[] mails = Each(p, "mails").Where(m => ids.Contains(S(m, "msg_guid"))).ToArray();
			if (mails.Length == 0)
				return Ok("return", 0);
			J r = Ok("return", 1, "gem", p["gem"], "event_score", p["event_score"]);
			foreach (J m in mails)
			{
				J reward = new J { { "items", Get(m, "items") } };
				foreach (J a in Each(m, "attach"))
					if (I(Goods(S(a, "id")), "give_shield") > 0)
						p["shield_end_time"] = Math.Max(L(p, "shield_end_time"), Now) + I(Goods(S(a, "id")), "give_shield") * I(a, "num");
					else
						reward[sAttach[Math.Clamp(I(a, "id") - 400, 0, 3)]] = I(a, "num");
				Reward(p, reward, r);
				List(p, "mails").Remove(m);
			}
			return r;
		}

		J FriendEntry(J t)
		{
			J u = UnionOf(t);
			return new J { { "uid", S(t, "uid") }, { "head", HeadOf(t) }, { "exp", I(t, "exp") }, { "nickname", S(t, "nickname") }, { "union_id", S(u, "union_id") },
				{ "union_name", S(u, "name") }, { "flag", I(u, "flag") }, { "achieve_point", I(t, "achieve_point") }, { "status", I(t, "status") == 1 ? 1 : 0 },
				{ "left_ts", I(t, "status") == 1 ? 0 : L(t, "status") } };
		}

		// -1 unknown code, -2 already friends or asked, -3 own list full, -6 another server, -7 their requests full
		J AddFriend(J q, J p)
		{
			J t = Players.FirstOrDefault(x => S(x, "invite_code") == S(q, "invite_code") && x != p);
			int max = CfgI("friend_max") > 0 ? CfgI("friend_max") : I(Table("GameSettingAssets"), "FriendMax");
			if (t == null)
				return Err(-1);
			if (List(p, "friends").Contains(t["uid"]) || Sub(t, "requests").ContainsKey(S(p, "uid")))
				return Err(-2);
			if (List(p, "friends").Count >= max)
				return Err(-3);
			if (I(t, "server_id") != I(p, "server_id"))
				return Err(-6);
			if (Sub(t, "requests").Count >= max)
				return Err(-7);
			Sub(t, "requests")[S(p, "uid")] = Now;
			return Ok();
		}

		// accept 1 yes, 2 no; -1 no such request, -7 their list full, -8 own list full
		J RequestOp(J q, J p)
		{
			J t = Player(S(q, "uid"));
			int max = CfgI("friend_max") > 0 ? CfgI("friend_max") : I(Table("GameSettingAssets"), "FriendMax");
			if (t == null || !Sub(p, "requests").Remove(S(t, "uid")))
				return Err(-1);
			if (I(q, "accept") != 1)
				return Ok();
			if (List(p, "friends").Count >= max)
				return Err(-8);
			if (List(t, "friends").Count >= max)
				return Err(-7);
			List(p, "friends").Add(t["uid"]);
			List(t, "friends").Add(p["uid"]);
			return Ok();
		}

		// "heads": id -> {gem}: the price of a head (free when not configured)
		J UnlockHead(J q, J p)
		{
			A ids = List(Sub(p, "head"), "ids");
			if (ids.Any(id => Convert.ToInt32(id) == I(q, "id")))
				return Err(NotFound);
			if (!Pay(p, "gem", I(CfgJ("heads", S(q, "id")), "gem")))
				return Err(NoGem, "gem", p["gem"]);
			ids.Add(I(q, "id"));
			return Ok("gem", p["gem"]);
		}

		// "gift_codes": code -> reward, mailed once per player; -2 used, -4 unknown (EGameRetCode)
		J GetGiftCode(J q, J p)
		{
			J reward = CfgJ("gift_codes", S(q, "gift_code"));
			if (reward == null)
				return Err(-4);
			if (List(p, "gift_codes").Contains(S(q, "gift_code")))
				return Err(-2);
			List(p, "gift_codes").Add(S(q, "gift_code"));
			Mail(p, 2, S(q, "gift_code"), reward);
			return Ok();
		}

		// the sender pays the shop price; the receiver gets the goods by mail (its items, give_gem gems and the give_shield shield); -11 the receiver's town center, -12 its achieve points above those the config sets
		J SendGift(J q, J p)
		{
			J t = Player(S(q, "receive_id")), price = Goods(S(q, "shop_code"));
			if (t == null || price == null)
				return Err(NotFound);
			if (Cfg("gift_town") != null && I(t, "town", 1) > CfgI("gift_town"))
				return Err(-11, "v", CfgI("gift_town"));
			if (Cfg("gift_ap") != null && I(t, "achieve_point") > CfgI("gift_ap"))
				return Err(-12, "v", CfgI("gift_ap"));
			if (Charge(p, price, 1, new J()) != 0)
				return Err(NoGem, "gem", p["gem"]);
			Mail(t, 2, S(p, "nickname"), new J { { "items", Get(price, "items") }, { "gem", I(price, "give_gem") } }, "send_id", p["uid"], "send_name", S(p, "nickname"));
			if (I(price, "give_shield") > 0)
				List((J)List(t, "mails").Last(), "attach").Add(new J { { "id", I(q, "shop_code") }, { "num", 1 } });
			return Ok("gem", p["gem"]);
		}
	}
}

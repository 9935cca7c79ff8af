// Stand-in for the game's server: training (the "tr" of api.cmdsCall), battles and their replays, the single-player campaign,
// the challenge and the colosseum (leaderboard.*).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		// the training steps the client sends in "tr" (ArmyDataEx2.DataType); troop ids are server ids (TID_C2S)
		enum Tr
		{
			AddToTrain, AddToTemple, TrainToBuffer, TempleToBuffer, TrainToStorage, TempleToStorage, TrainBufToStorage, TempleBufToStorage,
			StorageRemove, RemoveFromTemple, RemoveFromTempleBuf, RemoveFromTrain, RemoveFromTrainBuf, TrainMaxLevel, FinishArmyNum, FinishMagicNum,
			ArmyStartTime, TempleStartTime,
		}

		// from, to: lists in "tr" ("a"/"ar" barracks queue and buffer, "b"/"br" temple, "c" storage); the step's list holds [pos,] id, num pairs
		static readonly Dictionary<Tr, string[]> sTrMoves = new Dictionary<Tr, string[]>
		{
			{ Tr.AddToTrain, new[] { null, "a" } }, { Tr.TrainToBuffer, new[] { "a", "ar" } }, { Tr.TrainToStorage, new[] { "a", "c" } },
			{ Tr.TrainBufToStorage, new[] { "ar", "c" } }, { Tr.AddToTemple, new[] { null, "b" } }, { Tr.TempleToBuffer, new[] { "b", "br" } },
			{ Tr.TempleToStorage, new[] { "b", "c" } }, { Tr.TempleBufToStorage, new[] { "br", "c" } }, { Tr.StorageRemove, new[] { "c", null } },
			{ Tr.RemoveFromTemple, new[] { "b", null } }, { Tr.RemoveFromTempleBuf, new[] { "br", null } }, { Tr.RemoveFromTrain, new[] { "a", null } },
			{ Tr.RemoveFromTrainBuf, new[] { "ar", null } },
		};

		void AddArmy()
		{
			On("api.searchOpponent", SearchOpponent);
			On("api.revenge", Revenge);
			On("api.friendMatch", (q, p) => !List(p, "friends").Contains(S(q, "uid")) ? Err(-1)
				: L(Player(S(q, "uid")), "attacked_until") > Now ? Err(-2, "time", L(Player(S(q, "uid")), "attacked_until")) : Ok("battle_id", NewBattle(p, Player(S(q, "uid")), "friend")["id"]));
			On("replay.startBattle", StartBattle);
			On("replay.inBattle", (q, p) => InBattle(q, p, false));
			On("replay.endBattle", (q, p) => InBattle(q, p, true));
			On("replay.getFastLog", GetFastLog);
			On("replay.getResult", GetResult);
			On("replay.getFullLog", GetFullLog);
			On("api.challenge", (q, p) => Player(S(q, "op_id")) is J t && ChallengeLeft(p) > 0
				? Ok("data", ChallengeData(p, NewBattle(p, t, "challenge"))) : Err(-1, "data", new J()));
			On("api.endChallenge", EndChallenge);
			On("api.getChallengeLog", (q, p) => Ok("logs", RootA("challenge_logs").OfType<A>().Where(l => S(p, "uid") == (string)l[0] || S(p, "uid") == (string)l[5]).ToList<object>()));
			On("leaderboard.getGlobalList", (q, p) => Ok("status", ChallengeLeft(p) > 0 ? 1 : -1, "left_time", ChallengeLeft(p), "players", RankedPlayers(0, 50).Select(t =>
				(object)new J(RankEntry(t, p)) { ["g_rank"] = t["rank"], ["server_id"] = I(t, "server_id") }).ToList()));
			On("leaderboard.getLeagueList", (q, p) => Ok("lv", League(p), "players", RankedPlayers(0, 50).Where(t => League(t) == League(p))
				.Select(t => (object)new J(RankEntry(t, p)) { ["l_rank"] = t["rank"] }).ToList()));
			On("leaderboard.getList", GetList);
			On("leaderboard.startbattle", (q, p) => Colosseum(p) is J fa && I(fa, "energy") > 0
				? Ok("b_id", (fa["b_id"] = NewId().Substring(0, 16)), "energy", Add(fa, "energy", -1)) : Err(-1));
			On("leaderboard.endbattle", (q, p) => S(Colosseum(p), "b_id") != S(q, "b_id") || S(q, "b_id") == "" ? Err(-1) : EndColosseum(q, p));
			On("leaderboard.buyenergy", (q, p) => Pay(p, "gem", I(Table("PVPAssets"), "buyDiamondCount")) ? Ok("energy", Colosseum(p)["energy"] = I(Table("PVPAssets"), "buyChallengeCount"), "gem", p["gem"]) : Err(-1, "gem", p["gem"]));
			On("leaderboard.searchHero", (q, p) => Ok("list", Players.Where(t => t != p && Each(t, "hero_list").Any()).OrderBy(t => Math.Abs(I(Colosseum(t), "score") - I(Colosseum(p), "score")))
				.Take(5).Select(t => (object)ColosseumEntry(t)).ToList()));
			On("api.singlePlay", SinglePlay);
		}

		bool Train(J p, A steps)
		{
			J tr = Sub(p, "tr");
			foreach (object o in steps ?? new A())
			{
				A step = o as A;
				if (step == null)
				{
					Add(Sub(p, "tr_stats"), Convert.ToString(o), 1);
					continue;
				}
				Tr type = (Tr)Convert.ToInt32(step[0]);
				if (type == Tr.ArmyStartTime || type == Tr.TempleStartTime)
				{
					tr[type == Tr.ArmyStartTime ? "at" : "bt"] = step[1];
					continue;
				}
				string[] move = sTrMoves[type];
				bool withPos = type >= Tr.RemoveFromTemple && type <= Tr.RemoveFromTrainBuf;
				for (int i = 1; i + 1 < step.Count; i += withPos ? 3 : 2)
				{
					int pos = withPos ? Convert.ToInt32(step[i]) : -1, id = Convert.ToInt32(step[withPos ? i + 1 : i]), num = Convert.ToInt32(step[withPos ? i + 2 : i + 1]);
					if (move[0] != null && !TakeTroops(List(tr, move[0]), pos, id, num))
						return false;
					if (move[1] != null)
						PutTroops(List(tr, move[1]), id, num, move[1] == "c");
				}
			}
			return true;
		}

		// lists of id, num pairs; pos is the pair's index when the client names it
		static bool TakeTroops(A list, int pos, int id, int num)
		{
			int i = pos >= 0 && pos * 2 + 1 < list.Count && Convert.ToInt32(list[pos * 2]) == id ? pos * 2 : -1;
			for (int j = 0; i < 0 && j + 1 < list.Count; j += 2)
				if (Convert.ToInt32(list[j]) == id)
					i = j;
			if (i < 0 || Convert.ToInt32(list[i + 1]) < num)
				return false;
			list[i + 1] = Convert.ToInt32(list[i + 1]) - num;
			if (Convert.ToInt32(list[i + 1]) == 0)
				list.RemoveRange(i, 2);
			return true;
		}

		static void PutTroops(A list, int id, int num, bool anywhere)
		{
			for (int j = anywhere ? 0 : Math.Max(0, list.Count - 2); j + 1 < list.Count; j += 2)
				if (Convert.ToInt32(list[j]) == id)
				{
					list[j + 1] = Convert.ToInt32(list[j + 1]) + num;
					return;
				}
			list.Add(id);
			list.Add(num);
		}

		// achieve points at stake: attack[star_n] for the attacker with n stars, beattack[star_n] for the defender
		static J Points(J attacker, J defender, bool defence)
		{
			int win = Math.Clamp(20 + (I(defender, "achieve_point") - I(attacker, "achieve_point")) / 20, 1, 40);
			int[] a = { -(41 - win) / 2, win / 3, 2 * win / 3, win };
			J j = new J();
			for (int i = 0; i < 4; i++)
				j["star_" + i] = defence ? -a[i] : a[i];
			return j;
		}

		J NewBattle(J attacker, J defender, string type)
		{
			string id = NewId().Substring(0, 16);
			J b = new J { { "id", id }, { "atk", attacker["uid"] }, { "def", defender["uid"] }, { "type", type }, { "t", Now }, { "stream", "" },
				{ "attack", Points(attacker, defender, false) }, { "beattack", Points(attacker, defender, true) } };
			Root("battles")[id] = b;
			return b;
		}

		J SearchOpponent(J q, J p)
		{
			J t = Players.Where(x => x != p && L(x, "shield_end_time") <= Now && L(x, "attacked_until") <= Now && Sub(x, "builds").Count > 0)
				.OrderBy(x => Math.Abs(I(x, "achieve_point") - I(p, "achieve_point")) + Random.Shared.Next(100)).FirstOrDefault();
			if (t == null)
				return Ok("opponent_id", "-1");
			J b = NewBattle(p, t, "match");
			return Ok("opponent_id", t["uid"], "battle_id", b["id"], "attack", b["attack"], "beattack", b["beattack"]);
		}

		J Revenge(J q, J p)
		{
			J t = Player(S(q, "appoint_uid")), old = Get(Root("battles"), S(q, "battle_id")) as J;
			if (t == null || old != null && (S(old, "def") != S(p, "uid") || Get(old, "revenged") != null))
				return Ok("ret", false);
			if (L(t, "shield_end_time") > Now || L(t, "attacked_until") > Now)
				return Ok("ret", false, "data", new J { { "status", L(t, "shield_end_time") > Now ? "onshield" : "inbattle" }, { "time", L(t, "shield_end_time") - Now } });
			if (old != null)
				old["revenged"] = true;
			J b = NewBattle(p, t, "revenge");
			return Ok("ret", true, "data", new J { { "battle_id", b["id"] }, { "attack", b["attack"] }, { "beattack", b["beattack"] } });
		}

		// id, uid (defender), type, map/hero (the defender's base, base64), info (the result header, base64)
		J StartBattle(J q, J p)
		{
			J t = Player(S(q, "uid")), b = Get(Root("battles"), S(q, "id")) as J;
			if (b == null && t != null)
			{
				Root("battles").Remove(S(b = NewBattle(p, t, "match"), "id"));
				Root("battles")[S(q, "id")] = b;
				b["id"] = S(q, "id");
			}
			if (b == null || S(b, "atk") != S(p, "uid"))
				return Err(-1);
			foreach (string k in new[] { "map", "hero", "type" })
				if (q.ContainsKey(k))
					b[k == "type" ? "btype" : k] = q[k];
			if (q.ContainsKey("info"))
			{
				byte[] info = Convert.FromBase64String(S(q, "info"));
				int end = Math.Min(Result(info)[3], info.Length);
				b["result"] = Convert.ToBase64String(info, 0, end);
				b["sp"] = Convert.ToBase64String(info, end, info.Length - end);
			}
			if (t != null && Raid(b))
				t["attacked_until"] = Now + CfgI("attack_time");
			return Ok();
		}

		// the result the attacker sent at the start (flag, attacker's unit and hero slots, ...): offsets of the defender's and the attacker's
		// ap change, of the loot and the end
		static int[] Result(byte[] r)
		{
			int p = 46, def = -1;
			if ((r[0] & 0x10) == 0)
				def = (p += ((r[0] & 2) != 0 ? 16 : 0) + 3) - 1;
			p += ((r[0] & 1) != 0 ? 16 : 0) + 3;
			return new[] { def, p - 1, p, p + 8 + r[1] * 3 + r[2] * 2 };
		}

		// a piece of the replay ("info"): loot, the units used since the last piece (by index: [index, tid, used]; new: [tid, level, used];
		// heroes: [hid, level]), then the recorded frames
		static void Piece(J b, byte[] c)
		{
			int hp = 13 + (c[8] + c[9]) * 3 + c[10] * 2;
			b["stream"] = Convert.ToBase64String(Convert.FromBase64String(S(b, "stream")).Concat(c.Skip(hp).Take(c[11] | c[12] << 8)).ToArray());
			b["loot"] = Convert.ToBase64String(c, 0, 8);
			A units = List(b, "units"), heroes = List(b, "heroes");
			for (int i = 0; i < c[9]; i++)
				units.Add(new A { c[13 + c[8] * 3 + i * 3], c[14 + c[8] * 3 + i * 3], c[15 + c[8] * 3 + i * 3] });
			for (int i = 0; i < c[8]; i++)
				if (c[13 + i * 3] < units.Count)
					((A)units[c[13 + i * 3]])[2] = c[15 + i * 3];
			for (int i = 0; i < c[10]; i++)
				heroes.Add(new A { c[13 + (c[8] + c[9]) * 3 + i * 2], c[14 + (c[8] + c[9]) * 3 + i * 2] });
		}

		// the result as the battle ended: stars, castle, destruction, both sides' ap change, loot and the units used
		static void EndResult(J b, J q)
		{
			byte[] r = Convert.FromBase64String(S(b, "result"));
			int[] at = Result(r);
			int star = Math.Clamp(I(q, "star"), 0, 3);
			r[0] = (byte)(r[0] & 0x1F | star << 5 | (q.ContainsKey("castle") ? 0x80 : 0));
			r[13] = (byte)(I(q, "score") % 1000);
			if (at[0] >= 0)
				r[at[0]] = (byte)(sbyte)I((J)b["beattack"], "star_" + star);
			r[at[1]] = (byte)(sbyte)I((J)b["attack"], "star_" + star);
			if (b.ContainsKey("loot"))
				Convert.FromBase64String(S(b, "loot")).CopyTo(r, at[2]);
			List(b, "units").Cast<A>().Take(r[1]).SelectMany(u => u.Select(x => Convert.ToByte(x))).ToArray().CopyTo(r, at[2] + 8);
			List(b, "heroes").Cast<A>().Take(r[2]).SelectMany(h => h.Select(x => Convert.ToByte(x))).ToArray().CopyTo(r, at[2] + 8 + r[1] * 3);
			b["result"] = Convert.ToBase64String(r);
		}

		// the replay comes in pieces ("info"); the defender's base and resources as left by the attack; "cmd" is the attacker's api.cmdsCall
		J InBattle(J q, J p, bool end)
		{
			J b = Get(Root("battles"), S(q, "id")) as J;
			J t = Player(S(q, "uid"));
			if (b == null)
			{
				if (t != null && q.ContainsKey("cs"))
					t["attacked_until"] = 0;
				return t != null && q.ContainsKey("cs") ? Ok() : Err(-1);
			}
			if (S(b, "atk") != S(p, "uid"))
				return Err(-1);
			if (q.ContainsKey("info") && Convert.FromBase64String(S(q, "info")) is byte[] c && c.Length >= 13)
				Piece(b, c);
			if (t != null)
			{
				PutBuilds(t, Get(q, "build_list") as A);
				foreach (string k in new[] { "gold", "oil" })
					if (q.ContainsKey(k))
						t[k] = I(q, k);
				foreach (J h in Each(q, "hero_list"))
					PutHero(t, h);
			}
			J r = q.ContainsKey("cmd") ? Ok("reason", CmdsCall((J)q["cmd"], p)) : Ok();
			if (!end)
				return r;
			b["star"] = I(q, "star");
			b["score"] = I(q, "score");
			b["end"] = Now;
			if (b.ContainsKey("result"))
				EndResult(b, q);
			if (t != null && Raid(b))
			{
				t["attacked_until"] = 0;
				Add(t, "achieve_point", I((J)b["beattack"], "star_" + Math.Clamp(I(q, "star"), 0, 3)));
				if (I(q, "star") >= 2)
					t["shield_end_time"] = Now + CfgI("shield_after_attack");
			}
			return r;
		}

		// battles that lock, rob and score the defender (not friendly or challenge battles)
		static bool Raid(J b)
		{
			return S(b, "type") == "match" || S(b, "type") == "revenge";
		}

		// the defences the player has not been told of yet: battle id -> {t, name, ap, head}
		J GetFastLog(J q, J p)
		{
			J r = Ok();
			foreach (J b in Root("battles").Values.Cast<J>().Where(b => S(b, "def") == S(p, "uid") && b.ContainsKey("end") && !b.ContainsKey("told")))
			{
				J a = Player(S(b, "atk"));
				b["told"] = true;
				r[S(b, "id")] = new J { { "t", b["end"] }, { "name", S(a, "nickname") }, { "ap", I((J)b["beattack"], "star_" + I(b, "star")) }, { "head", HeadOf(a) } };
			}
			return r;
		}

		// type: 0 defences, 1 attacks; ids: the battles the client holds in full already, left out: battle id -> the other side and the result
		J GetResult(J q, J p)
		{
			string side = I(q, "type") == 0 ? "def" : "atk", other = side == "def" ? "atk" : "def";
			A ids = Get(q, "ids") as A ?? new A();
			J r = Ok();
			foreach (J b in Root("battles").Values.Cast<J>().Where(b => S(b, side) == S(p, "uid") && b.ContainsKey("end") && !ids.Contains(S(b, "id"))))
			{
				J e = Side(Player(S(b, other)));
				e["data"] = S(b, "result");
				if (b.ContainsKey("revenged"))
					e["r"] = 1;
				r[S(b, "id")] = e;
			}
			return r.Count > 1 ? r : Err(-1);
		}

		J GetFullLog(J q, J p)
		{
			J b = Get(Root("battles"), S(q, "id")) as J;
			if (b == null)
				return Err(-1);
			byte[] replay = Convert.FromBase64String(S(b, "sp")).Concat(Convert.FromBase64String(S(b, "stream"))).ToArray();
			if (q.ContainsKey("wr"))
				replay = Convert.FromBase64String(S(b, "result")).Concat(replay).ToArray();
			return Ok("data", Convert.ToBase64String(replay), "map", S(b, "map"), "hero", S(b, "hero"), "atk", Side(Player(S(b, "atk"))), "def", Side(Player(S(b, "def"))));
		}

		J Side(J t)
		{
			J e = new J { { "name", S(t, "nickname") }, { "head", HeadOf(t) } };
			if (UnionOf(t) is J u)
				foreach (var kv in new J { { "uname", u["name"] }, { "flag", u["flag"] }, { "unuid", u["union_id"] } })
					e[kv.Key] = kv.Value;
			return e;
		}

		static int HeadOf(J t)
		{
			return I(Get(t, "head") as J, "id", 3001);
		}

		int ChallengeLeft(J p)
		{
			J c = Sub(p, "challenge");
			if (L(c, "day") != Now / 86400)
			{
				c["day"] = Now / 86400;
				c["left"] = I(Table("GameSettingAssets"), "ChallengeMax");
			}
			return I(c, "left");
		}

		J ChallengeData(J p, J b)
		{
			Sub(p, "challenge")["battle"] = b["id"];
			return new J { { "battle_id", b["id"] }, { "attack", b["attack"] }, { "beattack", b["beattack"] }, { "gem", p["gem"] } };
		}

		// star: the challenge's result; the log is [attacker id, name, server, union name, flag, defender id, name, server, union name, flag, star, time]
		J EndChallenge(J q, J p)
		{
			J b = Get(Root("battles"), S(Sub(p, "challenge"), "battle")) as J;
			if (b == null || ChallengeLeft(p) <= 0)
				return Err(-1, "data", new J());
			Add(Sub(p, "challenge"), "left", -1);
			Sub(p, "challenge").Remove("battle");
			b["star"] = I(q, "star");
			A log = new A();
			foreach (J t in new[] { p, Player(S(b, "def")) })
			{
				J u = UnionOf(t);
				log.AddRange(new object[] { S(t, "uid"), S(t, "nickname"), I(t, "server_id"), S(u, "name"), I(u, "flag") });
			}
			log.AddRange(new object[] { I(q, "star"), Now });
			RootA("challenge_logs").Add(log);
			return Ok("data", ChallengeData(p, b));
		}

		// players by achieve points: rank from 1
		IEnumerable<J> RankedPlayers(int start, int end)
		{
			return Players.OrderByDescending(t => I(t, "achieve_point")).Select((t, i) => new J(t) { ["rank"] = i + 1 }).Skip(start).Take(Math.Max(0, end - start + 1));
		}

		// the league of the player's achieve points: the last of TournamentAssets' leagues whose ReputitonRequire they reach (0: no rank)
		static int League(J t)
		{
			return Each(Table("TournamentAssets"), "tournamentData").Count(d => I(d, "ReputitonRequire") <= I(t, "achieve_point")) - 1;
		}

		J RankEntry(J t, J p)
		{
			J u = UnionOf(t);
			return new J { { "uid", t["uid"] }, { "rank", t["rank"] }, { "s_rank", t["rank"] }, { "nickname", S(t, "nickname") }, { "exp", I(t, "exp") },
				{ "achieve_point", I(t, "achieve_point") }, { "union_id", u == null ? null : u["union_id"] }, { "name", S(u, "name") }, { "flag", I(u, "flag") }, { "head", HeadOf(t) },
				{ "can", S(t, "uid") != S(p, "uid") && L(t, "shield_end_time") <= Now ? 1 : 0 } };
		}

		// type 1 players, 2 empires by repute, 3 the colosseum, 4 empires by activity
		J GetList(J q, J p)
		{
			int start = I(q, "start"), end = I(q, "end");
			switch (I(q, "type"))
			{
				case 1:
					J r = Ok("left_time", ChallengeLeft(p));
					foreach (J t in RankedPlayers(start, end))
						r["p" + t["rank"]] = RankEntry(t, p);
					return r;
				case 2:
				case 4:
					List<J> unions = Root("unions").Values.Cast<J>().OrderByDescending(u => I(q, "type") == 2 ? Repute(u) : I(u, "star")).ToList();
					return Ok("ret", true, "unions", unions.Select((u, i) => (object)(I(q, "type") == 2 ? UnionEntry(u, i + 1)
						: new J { { "id", u["union_id"] }, { "name", u["name"] }, { "a", I(u, "star") }, { "lv", I(u, "level") }, { "cur", Sub(u, "members").Count },
							{ "max", CfgI("union_max") }, { "f", I(u, "flag") } }))
						.Skip(start).Take(Math.Max(0, end - start + 1)).ToList());
				case 3:
					J fa = Colosseum(p);
					return Ok("energy", fa["energy"], "time", fa["time"], "leaders", Players.Select(t => ColosseumEntry(t)).OrderBy(e => Convert.ToInt32(e[0]))
						.Skip(start).Take(Math.Max(0, end - start + 1)).ToList<object>(), "recent", List(fa, "recent"));
			}
			return Err(NotFound);
		}

		// the colosseum: score, energy refilled each day ("time" = next refill)
		J Colosseum(J p)
		{
			J fa = Sub(p, "fa");
			if (L(fa, "time") <= Now)
			{
				fa["energy"] = I(Table("PVPAssets"), "buyChallengeCount");
				fa["time"] = (Now / 86400 + 1) * 86400;
			}
			return fa;
		}

		// [rank, uid, name, score, rank, (empire name, flag)]; equal scores rank by uid
		A ColosseumEntry(J t)
		{
			int rank = 1 + Players.Count(x => I(Colosseum(x), "score") > I(Colosseum(t), "score") || I(Colosseum(x), "score") == I(Colosseum(t), "score") && string.CompareOrdinal(S(x, "uid"), S(t, "uid")) < 0);
			A e = new A { rank, S(t, "uid"), S(t, "nickname"), I(Colosseum(t), "score"), rank };
			if (UnionOf(t) is J u)
				e.AddRange(new[] { u["name"], u["flag"] });
			return e;
		}

		// id: the opponent, result: the score won, which the answer confirms; both sides get a recent battle [side (-1 defender), other's id, name, score, time]
		J EndColosseum(J q, J p)
		{
			J fa = Colosseum(p), t = Player(S(q, "id"));
			fa.Remove("b_id");
			Add(fa, "score", I(q, "result"));
			foreach (J side in new[] { p, t })
				if (side != null)
					List(Sub(side, "fa"), "recent").Add(Json(new A { side == p ? 1 : -1, S(side == p ? t : p, "uid"), S(side == p ? t : p, "nickname"), I(q, "result"), Now }));
			return Ok("score", I(q, "result"));
		}

		// m: 0 all data, 1 energy, 2 a stage's result (gold, oil, star, id, dif), 3 buy energy
		J SinglePlay(J q, J p)
		{
			J sp = Sub(p, "sp");
			int max = CfgI("sp_energy"), interval = CfgI("sp_interval");
			if (!sp.ContainsKey("ecu"))
				foreach (var kv in new J { { "ecu", max }, { "lrt", Now }, { "nml", "" }, { "hrd", "" } })
					sp[kv.Key] = kv.Value;
			int gained = (int)((Now - L(sp, "lrt")) / interval);
			sp["ecu"] = Math.Min(max, I(sp, "ecu") + gained);
			sp["lrt"] = I(sp, "ecu") >= max ? Now : L(sp, "lrt") + gained * interval;
			switch (I(q, "m"))
			{
				case 2:
					if (I(sp, "ecu") <= 0)
						return Err(-1, "gold", p["gold"], "oil", p["oil"]);
					Add(sp, "ecu", -1);
					string key = I(q, "dif") == 1 ? "hrd" : "nml", stars = S(sp, key).PadRight(I(q, "id") + 1, '0');
					sp[key] = stars.Substring(0, I(q, "id")) + (char)('0' + Math.Max(stars[I(q, "id")] - '0', Math.Clamp(I(q, "star"), 0, 3))) + stars.Substring(I(q, "id") + 1);
					return Ok("gold", Add(p, "gold", I(q, "gold")), "oil", Add(p, "oil", I(q, "oil")));
				case 3:
					if (!Pay(p, "gem", I(Table("SinglePlayData"), "EnergyCost")))
						return Err(-2, "gem", p["gem"]);
					sp["ecu"] = max;
					return Ok("ecu", max, "gem", p["gem"]);
			}
			return Ok("ecu", sp["ecu"], "emx", max, "lrt", sp["lrt"], "ri", interval, "nml", sp["nml"], "hrd", sp["hrd"]);
		}
	}
}

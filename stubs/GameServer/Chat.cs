// Stand-in for the game's server: the chat socket (the Photon server's place) on 127.0.0.1:<HTTP port + 1>. It speaks the
// frames of stubs/Photon/Protocol.cs and the game's EZProtocol operations (XCSocketMessageCenter): login with uid and
// nickname (a second login of a uid closes the first with DisconnectByServerLogic), the empire's room (texts, notices,
// troop requests, shared battles), the force's channel, the world's channel (texts, voices, shared battles) with the
// private messages, and the marquee. A message is EZProtocol's JSON text ({"$type": class, fields...}); the last 50 of
// each channel are kept in memory. The web API pushes its notices through ChatNotice/ChatUnionEvent/ChatCity/ChatPush.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using ExitGames.Client.Photon;

namespace GameServer
{
	public partial class Server
	{
		const int ChatKeep = 50;
		// the game's EZProtocol codes (src/J_Windows/Assets/Script/EZProtocol): ParameterCode.parameter_code_1, NotifyOpType_LevelUp
		const byte Param1 = 1;
		const int LevelUpNotice = 20;

		enum OperationCode : byte
		{
			OP_LOGIN = 1, OP_JOIN = 2, OP_SCHAT = 3, OP_LEVELUP = 4, OP_REQUESTARMY = 5, OP_JOINFORCE = 6, OP_GET_GLOBAL_CHATLOG = 7, OP_SENDGCHAT = 8,
			OP_SENDVGCHAT = 9, OP_GET_VOICE = 10, OP_SENDFCHAT = 11, OP_SENDPCHAT = 12, OP_SENDFNOTIFY = 13, OP_SC_CWMAP = 14, OP_CS_CWMAP = 15, OP_BATTLELOG_UTIF = 16,
			OP_BATTLELOG_WF = 17
		}

		enum EventCode : byte
		{
			MSG_CHAT = 1, MSG_NOTIFY = 2, MSG_REQUESTARMY = 3, SCINVITE = 4, SCSENDARMY = 5, SC_KICKEDOUT = 6, SC_PAY_COMPLETE = 7, SC_SECRETLOG = 8, SC_CWMAP_IN = 9,
			SC_GUILD_RETASK = 10, SC_GUILD_LEVELUP = 11, SC_CITYWARMAPINFO = 12, SC_GCHAT = 13, SC_BATTLELOG_UTIF = 14, SC_BATTLELOG_WF = 15
		}

		class ChatSession
		{
			public TcpClient Client;
			public string Uid = "", Name = "", Room = "";
			public int Force = -1;
			public bool CityMap;
		}

		readonly List<ChatSession> m_Sessions = new List<ChatSession>();
		// "room:<union>", "notice:<union>", "army:<union>", "force:<id>", "global", "private:<uid>": lists of messages; "voice": id -> base64
		readonly J m_Chat = new J();
		TcpListener m_ChatListener;

		void StartChat(int port)
		{
			m_ChatListener = new TcpListener(IPAddress.Loopback, port);
			m_ChatListener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient c;
					try
					{
						c = m_ChatListener.AcceptTcpClient();
					}
					catch (Exception)
					{
						return;
					}
					new Thread(() => ChatLoop(new ChatSession { Client = c })) { IsBackground = true, Name = "Chat" }.Start();
				}
			}) { IsBackground = true, Name = "ChatListener" }.Start();
		}

		void StopChat()
		{
			m_ChatListener.Stop();
			lock (m_State)
				foreach (ChatSession s in m_Sessions)
					s.Client.Close();
		}

		void ChatLoop(ChatSession s)
		{
			try
			{
				Frame f;
				while ((f = Frame.Read(s.Client.GetStream())) != null)
				{
					lock (m_State)
					{
						if (f.Kind == Frame.Init || f.Kind == Frame.Ping)
							ChatSend(s, new Frame(f.Kind, 0, 0, f.Kind == Frame.Ping ? f.Parameters : null).ToBytes());
						else if (f.Kind == Frame.Operation)
							ChatOp(s, (OperationCode)f.Code, f.Parameters == null ? null : f.Parameters.GetValueOrDefault(Param1));
					}
				}
			}
			catch (Exception)
			{
			}
			lock (m_State)
			{
				m_Sessions.Remove(s);
				// the game sends api.offline only when its socket is down: a player whose last session closes goes offline here
				if (Player(s.Uid) is J p && I(p, "status") == 1 && !m_Sessions.Any(o => o.Uid == s.Uid))
				{
					Offline(null, p);
					Save();
				}
			}
			s.Client.Close();
		}

		void ChatOp(ChatSession s, OperationCode op, object arg)
		{
			if (op == OperationCode.OP_LOGIN)
			{
				ChatLogin(s, arg as byte[]);
				return;
			}
			if (!m_Sessions.Contains(s))
				return;
			string text = arg is byte[] ? Encoding.UTF8.GetString((byte[])arg) : arg as string;
			J m = string.IsNullOrEmpty(text) ? new J() : (J)Plain(JsonDocument.Parse(text).RootElement);
			J p = Player(s.Uid);
			if (p != null)
				s.Name = S(p, "nickname");
			switch (op)
			{
				case OperationCode.OP_JOIN:
					s.Room = S(m, "KeyRoomID");
					ChatReply(s, op, Json(Typed("SCJoin", "KeyChatList", ChatList("ChatMessage", "room:" + s.Room), "KeyNotifList", ChatList("NotifyMessage", "notice:" + s.Room),
						"KeyArmyList", ChatList("ArmyMessage", "army:" + s.Room), "KeyGlobalList", ChatList("GlobalMessage", "global"),
						"KeyPrivateList", ChatList("PrivateChatMessage", "private:" + s.Uid))));
					break;
				case OperationCode.OP_JOINFORCE:
					s.Force = I(m, "KeyForceID");
					ChatReply(s, op, Json(Typed("SCJoinForce", "KeyForceChatList", ChatList("EmpireChatMessage", "force:" + s.Force))));
					break;
				case OperationCode.OP_GET_GLOBAL_CHATLOG:
					foreach (J x in List(m_Chat, "global").Concat(List(m_Chat, "private:" + s.Uid)).Cast<J>().OrderBy(e => L(e, "b_sendTime")).ToList())
						ChatPush(o => o == s, EventCode.SC_CWMAP_IN, x);
					break;
				case OperationCode.OP_SCHAT:
					if (s.Room != "")
						ChatPush(o => o.Room == s.Room, EventCode.MSG_CHAT, Typed("SCChat", "KeyMessage", Json(Keep("room:" + s.Room, Said(s, p, "ChatMessage", "e_message", S(m, "KeyMessage"))))));
					break;
				case OperationCode.OP_LEVELUP:
					if (s.Room != "")
						ChatPush(o => o.Room == s.Room, EventCode.MSG_NOTIFY, Typed("SCNotify", "KeyMessage", Json(Said(s, p, "NotifyMessage", "z_player_exp", I(m, "KeyExp"),
							"e_op_type", LevelUpNotice, "f_target_id", s.Uid, "g_target_name", s.Name, "i_op_name", s.Name))));
					break;
				case OperationCode.OP_REQUESTARMY:
					if (s.Room == "")
						break;
					List(m_Chat, "army:" + s.Room).RemoveAll(o => S((J)o, "c0_player_id") == s.Uid);
					ChatPush(o => o.Room == s.Room, EventCode.MSG_REQUESTARMY, Typed("SCRequestArmy", "KeyMessage", Json(Keep("army:" + s.Room,
						Said(s, p, "ArmyMessage", "e_current", I(m, "KeyCurSpace"), "f_max", I(m, "KeyMaxSpace"))))));
					break;
				case OperationCode.OP_BATTLELOG_UTIF:
					if (s.Room != "")
						ChatPush(o => o.Room == s.Room, EventCode.SC_BATTLELOG_UTIF, Keep("room:" + s.Room, BattleLog(s, m, "SCBattleLogUnion", "a_type", I(m, "logoID") << 16,
							"c2_player_rank", I(m, "job"), "e_message", S(m, "KeyMessage"))));
					break;
				case OperationCode.OP_BATTLELOG_WF:
					ChatPush(o => true, EventCode.SC_BATTLELOG_WF, Keep("global", BattleLog(s, m, "SCBattleLogWorld", "a_type", I(m, "serverID") | I(m, "logoID") << 16,
						"f_union_id", S(m, "unionID"), "g_union_name", S(m, "unionName"), "chatMessage", S(m, "KeyMessage"), "unionID", S(m, "unionID"),
						"unionLogo", I(m, "unionLogo"), "unionName", S(m, "unionName"))));
					break;
				case OperationCode.OP_SENDGCHAT:
				case OperationCode.OP_SENDVGCHAT:
					J g = Said(s, p, "GlobalChatMessage", "a_type", I(m, "h_banner_id") & ~0xff | (op == OperationCode.OP_SENDVGCHAT ? 1 : 0), "z_player_exp", I(m, "z_player_exp"),
						"e_op_type", 0, "f_union_id", S(m, "f_union_id"), "g_union_name", S(m, "g_union_name"), "i_banner_id", I(m, "h_banner_id") & 0xff,
						"reputation", I(m, "reputation"), "chatMessage", S(m, "KeyMessage"));
					if (op == OperationCode.OP_SENDVGCHAT)
						Sub(m_Chat, "voice")[S(g, "d_message_id")] = S(m, "voiceData");
					ChatPush(o => true, EventCode.SC_CWMAP_IN, Keep("global", g));
					break;
				case OperationCode.OP_GET_VOICE:
					ChatReply(s, op, Encoding.UTF8.GetBytes(Json(Typed("SCGetVoiceChat", "KeyMessageID", S(m, "KeyMessageID"), "KeyVoiceData", Get(Sub(m_Chat, "voice"), S(m, "KeyMessageID"))))));
					break;
				case OperationCode.OP_SENDFCHAT:
					int force = I(m, "forceID");
					ChatPush(o => o.Force == force, EventCode.SC_GCHAT, Keep("force:" + force, Said(s, p, "EmpireChatMessage", "a_type", I(m, "h_banner_id") & ~0xff,
						"z_player_exp", I(m, "z_player_exp"), "f_union_id", S(m, "f_union_id"), "g_union_name", S(m, "g_union_name"), "i_banner_id", I(m, "h_banner_id") & 0xff,
						"empireReput", I(m, "reputation"), "chatMessage", S(m, "keyMessage"))));
					break;
				case OperationCode.OP_SENDPCHAT:
					string to = S(m, "g_autor_id");
					m["b_sendTime"] = Now;
					m["c0_player_id"] = s.Uid;
					m["c1_player_name"] = s.Name;
					Keep("private:" + s.Uid, m);
					if (to != s.Uid)
						Keep("private:" + to, m);
					ChatPush(o => o.Uid == s.Uid || o.Uid == to, EventCode.SC_CWMAP_IN, m);
					break;
				case OperationCode.OP_SC_CWMAP:
				case OperationCode.OP_CS_CWMAP:
					s.CityMap = op == OperationCode.OP_SC_CWMAP;
					break;
				case OperationCode.OP_SENDFNOTIFY:
					ChatPush(o => true, EventCode.SC_SECRETLOG, Typed("ScrollMessagFreeEvent", "guildName", S(m, "guildName"), "senderName", s.Name, "freeMessage", S(m, "freeMessage")));
					break;
			}
		}

		void ChatLogin(ChatSession s, byte[] b)
		{
			if (b == null || b.Length < 6 || b.Length != 6 + b[0] + b[1])
			{
				ChatReply(s, OperationCode.OP_LOGIN, null, 1);
				return;
			}
			s.Uid = Encoding.UTF8.GetString(b, 6, b[0]);
			s.Name = Encoding.UTF8.GetString(b, 6 + b[0], b[1]);
			foreach (ChatSession old in m_Sessions.Where(o => o.Uid == s.Uid && o != s).ToList())
			{
				ChatSend(old, new Frame(Frame.Close, 1).ToBytes());
				old.Client.Close();
				m_Sessions.Remove(old);
			}
			if (!m_Sessions.Contains(s))
				m_Sessions.Add(s);
			if (Player(s.Uid) is J p && I(p, "status") != 1)
			{
				p["status"] = 1;
				List(p, "online")[2] = Now;
			}
			ChatReply(s, OperationCode.OP_LOGIN, null);
		}

		J BattleLog(ChatSession s, J m, string type, params object[] pairs)
		{
			J log = Said(s, null, type, pairs);
			log["c1_player_name"] = S(m, "name");
			log["z_player_exp"] = I(m, "exp");
			foreach (string k in new[] { "battleId", "version", "targetName", "isNpc", "targetUnionID", "targetUnionLogo", "targetUnionName", "battleResult", "hornerPoint", "battleType", "starNum" })
				log[k] = Get(m, k);
			return log;
		}

		// a message of the session's player: the fields of GeneralMessage, then pairs
		J Said(ChatSession s, J p, string type, params object[] pairs)
		{
			J m = Typed(type, "a_type", HeadOf(p) << 16, "b_sendTime", Now, "c0_player_id", s.Uid, "c1_player_name", s.Name, "c2_player_rank", Job(p), "d_message_id", NewId(), "z_player_exp", I(p, "exp"));
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				m[(string)pairs[i]] = pairs[i + 1];
			return m;
		}

		static J Typed(string type, params object[] pairs)
		{
			J j = Ok(pairs);
			j.Remove("code");
			j["$type"] = type;
			return j;
		}

		J Keep(string channel, J m)
		{
			A log = List(m_Chat, channel);
			log.Add(m);
			if (log.Count > ChatKeep)
			{
				Sub(m_Chat, "voice").Remove(S((J)log[0], "d_message_id"));
				log.RemoveAt(0);
			}
			return m;
		}

		string ChatList(string type, string channel)
		{
			A log = List(m_Chat, channel);
			return log.Count == 0 ? "" : Json(Typed("List<" + type + ">", "$items", log));
		}

		void ChatReply(ChatSession s, OperationCode op, object value, short ret = 0)
		{
			ChatSend(s, new Frame(Frame.Response, (byte)op, ret, value == null ? null : new Dictionary<byte, object> { { Param1, value } }).ToBytes());
		}

		// the event to every logged-in session chosen by to; message null: no parameter
		void ChatPush(Func<ChatSession, bool> to, EventCode code, J message)
		{
			byte[] frame = new Frame(Frame.Event, (byte)code, 0, message == null ? null : new Dictionary<byte, object> { { Param1, Json(message) } }).ToBytes();
			foreach (ChatSession s in m_Sessions.Where(to).ToList())
				ChatSend(s, frame);
		}

		static void ChatSend(ChatSession s, byte[] frame)
		{
			try
			{
				s.Client.GetStream().Write(frame);
			}
			catch (Exception)
			{
				s.Client.Close();
			}
		}

		// web API: a notice of the empire u (1-4 subject's new job, 10 joined, 11 left, 12 kicked); who leaves also leaves the room
		void ChatNotice(J u, int op, J subject, J actor)
		{
			string room = S(u, "union_id"), uid = S(subject, "uid");
			J n = Typed("NotifyMessage", "a_type", 0, "b_sendTime", Now, "c0_player_id", uid, "c1_player_name", S(subject, "nickname"), "c2_player_rank", Job(subject),
				"d_message_id", NewId(), "z_player_exp", I(subject, "exp"), "e_op_type", op, "f_target_id", uid, "g_target_name", S(subject, "nickname"), "i_op_name", S(actor, "nickname"));
			ChatPush(o => o.Room == room, EventCode.MSG_NOTIFY, Typed("SCNotify", "KeyMessage", Json(Keep("notice:" + room, n))));
			if (op == 12)
				ChatPush(o => o.Uid == uid, EventCode.SC_KICKEDOUT, null);
			if (op >= 11)
				foreach (ChatSession s in m_Sessions.Where(o => o.Uid == uid))
					s.Room = "";
		}

		// web API: an empire-wide event from p (SCGuildRetask / SCGuildLevelup), its own field key = value
		void ChatUnionEvent(J u, J p, EventCode code, string type, string key, object value)
		{
			string room = S(u, "union_id");
			ChatPush(o => o.Room == room, code, Typed(type, key, value, "playerID", S(p, "uid"), "playerName", S(p, "nickname"), "exp", I(p, "exp"), "job", Job(p),
				"sendTime", Now, "messageID", NewId()));
		}

		// web API: a city of the city war changed (access 1 built, 3 attacked, 4 attack ended), to the sessions showing the map
		void ChatCity(J c, int access, int holdFlag = 0)
		{
			A ui = Get(c, "union_info") as A;
			ChatPush(o => o.CityMap, EventCode.SC_CITYWARMAPINFO, Typed("CityInfo", "city_id", S(c, "id"), "access_type", access, "city_life", I(c, "curr_life"),
				"add_blood_time", access == 1 ? L(c, "last_rebuild_ts") : -1, "hold_name", S(c, "hold_name"), "hold_town_level", I(c, "hold_town"), "is_npc", I(c, "is_npc"),
				"hold_flag", holdFlag, "union_info", ui == null || ui.Count < 3 ? null : Typed("CityUnionInfo", "union_id", Convert.ToString(ui[0]), "union_name", Convert.ToString(ui[1]),
				"union_flag", Convert.ToInt32(ui[2])), "attack_name", S(c, "attacker"), "attack_time", L(c, "attack_ts"), "shield_end_time", L(c, "shield_end_ts")));
		}

		// web API: p sent soldiers to t answering the request messageId
		void ChatSoldiersSent(J p, J t, string messageId, A soldiers, int num)
		{
			J request = List(m_Chat, "army:" + S(t, "union_id")).Cast<J>().FirstOrDefault(o => S(o, "d_message_id") == messageId);
			if (request != null)
				Add(request, "e_current", num);
			foreach (J s in soldiers.OfType<J>())
				ChatPush(o => o.Uid == S(t, "uid"), EventCode.SCSENDARMY, Typed("SCSendArmy", "KeySendName", S(p, "nickname"), "KeyArmyID", S(s, "avatar_id"), "KeyArmyLevel", I(s, "level")));
		}
	}
}

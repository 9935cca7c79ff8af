/*
 * Requests to the replay service. Each one builds any payload in its constructor and handles the
 * server reply in response, where code 0 is treated as success. Fast logs, results and full logs
 * go into the replay Manager singleton and its static cache. The battle messages serialise the
 * current battle from XCPlayerManager and the active battle scene. MsgEndBattle reuses
 * MsgInBattle.SetData and GetData, so the in-battle and end-of-battle requests carry the same
 * fields and the same error handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using COCLocalization;
using UnityEngine;

namespace ValvaTix.Replay
{
	internal class MsgGetFastLog : CommonWWWEvent
	{
		public MsgGetFastLog()
			: base("replay.getFastLog")
		{
		}

		protected override void response(int code)
		{
			EFGameManager instance = EFGameManager.instance;
			if (code == 0)
			{
				Hashtable recvData = base.RecvData;
				// Once the status field is dropped, each remaining entry is passed to AddFastLog
				// as a string key and a table.
				recvData.Remove("code");
				Manager manager = Singleton<Manager>.Instance;
				List<Record> list = new List<Record>();
				foreach (DictionaryEntry item in recvData)
				{
					list.Add(manager.AddFastLog((string)item.Key, (Hashtable)item.Value));
				}
				// Outside mode 0 the logs are stored but no UI is shown. This early return also
				// skips GetAllMails.
				if (instance.toMode != 0)
				{
					return;
				}
				if (!TutRoot.sTutorialMode)
				{
					FastLog componentInChildren = BrareVioManager.instance.FastLogUI.GetComponent<FastLog>();
					Record.TimeDescSort(list);
					componentInChildren.InitLogs(list.ToArray());
					// The log panel opens only when no news is pending, but NeedFastBattleLog is
					// set either way.
					if (!instance.NeedNews)
					{
						componentInChildren.gameObject.SetActive(value: true);
					}
					instance.NeedFastBattleLog = true;
				}
				foreach (Record item2 in list)
				{
					// Each record whose opponent APChange is positive makes one
					// UpdateAchievement(2, 1) call.
					if (item2.Opponent.APChange > 0)
					{
						AchievementPreData.UpdateAchievement(2, 1);
					}
				}
			}
			// Also runs when the request failed.
			instance.GetAllMails();
		}
	}

	internal class MsgGetResult : CommonWWWEvent
	{
		private ResultClass _clz;

		private Action _done;

		/// <summary>
		/// The class is marked as fetched as soon as the request is built. Later GetResult calls
		/// for the same class therefore call done right away instead of sending another request.
		/// </summary>
		private MsgGetResult(ArrayList ids, ResultClass clz, Action done)
			: base("replay.getResult")
		{
			AddData("ids", ids);
			AddData("type", (int)clz);
			_clz = clz;
			_done = done;
			Manager.ResultGot(clz);
		}

		public static void GetResult(ResultClass clz, Action done)
		{
			Manager.LoadResults();
			if (Manager.IsResultGot(clz))
			{
				done();
			}
			else
			{
				new MsgGetResult(Manager.GetDetailIds(clz), clz, done);
			}
		}

		protected override void response(int code)
		{
			// On failure the callback still runs, so the caller is not left waiting. Code -1 shows
			// no error tip.
			if (code != 0)
			{
				_done();
				if (code != -1)
				{
					PopupTips.Push(L.CW_ERR_VIEWLOG, Color.red);
				}
				return;
			}
			Hashtable recvData = base.RecvData;
			recvData.Remove("code");
			Manager instance = Singleton<Manager>.Instance;
			foreach (DictionaryEntry item in recvData)
			{
				instance.AddResult((string)item.Key, (Hashtable)item.Value, _clz);
			}
			// _done must be an instance method of an EmpireAndRankUI, because its target is cast
			// to that type. The callback runs only if the page now shown matches the class
			// fetched, for example BattleLogA with Attack.
			EmpireAndRankUI.Page currentPage = ((EmpireAndRankUI)_done.Target).CurrentPage;
			if ((currentPage == EmpireAndRankUI.Page.BattleLogA && _clz == ResultClass.Attack) || (currentPage == EmpireAndRankUI.Page.BattleLogD && _clz == ResultClass.Defence))
			{
				_done();
			}
			// Results are saved after every successful reply, even when the page no longer matches
			// and the callback was not run.
			Manager.SaveResults();
		}
	}

	internal class MsgGetFullLog : CommonWWWEvent
	{
		private class _GetWithResult : MsgGetFullLog
		{
			public _GetWithResult(string battleId, Action<int> done)
				: base(battleId, done, null)
			{
				// Used when no detailed record is stored. The wr flag is 2 against an NPC and 1
				// otherwise, and response tells SaveFullLog that results were requested with the
				// log.
				AddData("wr", XCPlayerManager.instance.battleData.IsNPC ? 2 : 1);
			}
		}

		private string _id;

		private Action<int> _done;

		private MsgGetFullLog(string battleId, Action<int> done, string npcUid)
			: base("replay.getFullLog")
		{
			AddData("id", battleId);
			if (npcUid != null)
			{
				AddData("uid", npcUid);
			}
			_id = battleId;
			_done = done;
		}

		public static void GetFullLog(string battleId, Action<int> done)
		{
			Manager.LoadResults();
			// A stored full log is used without a request and is reported as code 0.
			FullLog fullLog = Manager.FetchFullLog(battleId);
			if (fullLog != null)
			{
				Manager.InitFullLog(fullLog);
				done(0);
				return;
			}
			Record record = Manager.GetRecord(battleId);
			if (record == null || !record.IsDetail)
			{
				new _GetWithResult(battleId, done);
			}
			else
			{
				// For a detailed NPC record, the opponent ID is also sent as uid, converted by
				// GUID_BA2S with 32.
				new MsgGetFullLog(battleId, done, (!record.IsNPC) ? null : Manager.GUID_BA2S(record.Opponent.ID, 32));
			}
		}

		protected override void response(int code)
		{
			if (code == 0)
			{
				Manager.InitFullLog(Manager.SaveFullLog(_id, base.RecvData, this is _GetWithResult));
			}
			// The callback receives the raw code, including failure codes.
			_done(code);
		}
	}

	internal class MsgStartBattle : CommonWWWEvent
	{
		public MsgStartBattle()
			: base("replay.startBattle")
		{
			BattleData battleData = XCPlayerManager.instance.battleData;
			PlayerData opponent = XCPlayerManager.instance.Opponent;
			AddData("id", battleData.BattleID);
			AddData("uid", opponent.GUID);
			AddData("type", (int)Manager.CurrentBattleType);
			// One 256-byte buffer is reused. Each Write call fills it and returns the byte count,
			// and SetData64 encodes that many bytes before the next write overwrites them.
			byte[] data = new byte[256];
			int num;
			if (!battleData.IsNPC)
			{
				// The checksum provider is passed only for map and hero; info is sent without a
				// checksum. NPC battles send only the info block.
				Manager.Crc32Provider crcp = new Manager.Crc32Provider();
				Dictionary<EFObjectID, HeroData> dictionary = opponent.heroDict;
				Manager.PreData preData = new Manager.PreData();
				Manager.PrepareWrite(preData, dictionary);
				num = Manager.WriteMap(ref data, preData);
				SetData64("map", data, num, crcp);
				num = Manager.WriteHero(ref data, dictionary);
				SetData64("hero", data, num, crcp);
				crcp = null;
				num = Manager.WriteResult(ref data, battleData, preData);
			}
			else
			{
				num = Manager.WriteResult(ref data, battleData, null);
			}
			SetData64("info", data, num, null);
		}

		protected override void response(int code)
		{
			base.response(code);
		}

		private void SetData64(string key, byte[] data, int size, Manager.Crc32Provider crcp)
		{
			AddData(key, Convert.ToBase64String(data, 0, size));
			if (crcp != null)
			{
				// The checksum is sent under the key with crc appended, for example mapcrc.
				AddData(key + "crc", (long)crcp.Process(data, 0, size));
			}
		}
	}

	internal class MsgInBattle : CommonWWWEvent
	{
		public MsgInBattle()
			: base("replay.inBattle")
		{
			SetData(base.SendData);
		}

		protected override void response(int code)
		{
			GetData(code, base.RecvData);
		}

		internal static void SetData(Hashtable sendData)
		{
			int num = 0;
			BattleType currentBattleType = Manager.CurrentBattleType;
			XCBattleSceneManager xCBattleSceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
			// num is a bit set. The 2 bit sends the defender's base, resources and changed heroes
			// for non-NPC battles, and the 1 bit sends command data. Match, Revenge and Undefined
			// send both (3), Challenge sends only commands, and Friend sends neither. Citywar and
			// unknown types throw.
			switch (currentBattleType)
			{
			case BattleType.Undefined:
			case BattleType.Match:
			case BattleType.Revenge:
				num = 3;
				break;
			case BattleType.Citywar:
				throw new Exception("Mode Wrong " + currentBattleType);
			case BattleType.Challenge:
				num = 1;
				break;
			case BattleType.Friend:
				num = 0;
				break;
			default:
				throw new Exception("Mode Wrong " + currentBattleType);
			}
			XCPlayerManager instance = XCPlayerManager.instance;
			PlayerData opponent = instance.Opponent;
			sendData.Add("id", instance.battleData.BattleID);
			sendData.Add("uid", opponent.GUID);
			// xCBattleSceneManager is used without a null check, so a battle scene must be active
			// when SetData is called.
			sendData.Add("star", xCBattleSceneManager.star);
			sendData.Add("score", xCBattleSceneManager.score);
			sendData.Add("type", (int)currentBattleType);
			xCBattleSceneManager.FlushRecords(sendData);
			if (!instance.battleData.IsNPC && (num & 2) != 0)
			{
				Hashtable hashtable = XCDataManager.instance.SaveToString(false, false);
				if (hashtable != null)
				{
					sendData.Add("build_list", hashtable["map"]);
				}
				// Gold and food are sent only when they changed, and each flag is cleared once its
				// value is queued, so a change is sent once. Food goes under the key oil.
				if (opponent.NeedUpdateGold)
				{
					sendData.Add("gold", opponent.GetGold());
					opponent.NeedUpdateGold = false;
				}
				if (opponent.NeedUpdateFood)
				{
					sendData.Add("oil", opponent.GetFood());
					opponent.NeedUpdateFood = false;
				}
				ArrayList arrayList = new ArrayList();
				foreach (HeroData item in opponent.heroDict.Values)
				{
					// Only dirty heroes are listed, and each one is marked clean once it is
					// queued.
					if (item.IsDirty)
					{
						arrayList.Add(new Hashtable
						{
							{
								"hero_id",
								item.objectID
							},
							{
								"level",
								(int)item.level
							},
							{
								"slot_index",
								item.slotIndex
							},
							{
								"slot_attack_index",
								item.slotAttackIndex
							},
							{
								"hp",
								(int)item.hp
							},
							{
								"exp",
								(int)item.exp
							},
							{
								"recover_start_time",
								(int)item.recoverStartTime
							},
							{
								"position",
								item.defencePos
							}
						});
						item.IsDirty = false;
					}
				}
				// hero_list is left out when no hero changed.
				if (arrayList.Count != 0)
				{
					sendData.Add("hero_list", arrayList);
				}
			}
			if ((num & 1) != 0)
			{
				Hashtable hashtable2 = new Hashtable();
				// cmd is added only when EvtCmdCall.SetData reports that it wrote data.
				if (EvtCmdCall.SetData(hashtable2))
				{
					sendData.Add("cmd", hashtable2);
				}
			}
		}

		internal static bool GetData(int code, Hashtable recvData)
		{
			// Code 0 succeeds and passes any reason table to EvtCmdCall. Code -1 also reads a
			// reason table. Every non-zero code calls MessageNeedReset with the sign flipped (for
			// example, -1 becomes 1) and returns false.
			if (code == 0)
			{
				if (recvData.ContainsKey("reason"))
				{
					EvtCmdCall.GetData((Hashtable)recvData["reason"]);
				}
				return true;
			}
			if (code == -1)
			{
				EvtCmdCall.GetData((Hashtable)recvData["reason"]);
			}
			EFGlobal.instance.MessageNeedReset(-code, "BTL");
			return false;
		}
	}

	internal class MsgEndBattle : CommonWWWEvent
	{
		public static bool EventReturned;

		private int _mode;

		/// <summary>
		/// Mode 0 ends the player's own battle with the full in-battle payload, clears
		/// EventReturned and generates the attack record. Any other mode sends only the opponent
		/// uid and a fixed cs value.
		/// </summary>
		public MsgEndBattle(int mode)
			: base("replay.endBattle")
		{
			_mode = mode;
			if (mode != 0)
			{
				AddData("uid", XCPlayerManager.instance.Opponent.GUID);
				AddData("cs", 2017);
				return;
			}
			MsgInBattle.SetData(base.SendData);
			EventReturned = false;
			Manager.GenerateAttackRecord();
		}

		protected override void response(int code)
		{
			// EventReturned is set only after a successful reply.
			if (!MsgInBattle.GetData(code, base.RecvData))
			{
				return;
			}
			EventReturned = true;
			switch (_mode)
			{
			case 0:
				if (!base.RecvData.ContainsKey("items"))
				{
					break;
				}
				XCItemDataManager instance2 = XCItemDataManager.Instance;
				List<Item> list2 = instance2.deserializeItems(base.RecvData["items"]);
				int count2 = list2.Count;
				if (count2 != 0)
				{
					ResultUI instance3 = ResultUI.instance;
					BagItemData selfData = instance2.SelfData;
					instance3.ClearMutilRef();
					for (int j = 0; j < count2; j++)
					{
						Item item2 = list2[j];
						Item itemByGuid = selfData.getItemByGuid(item2.item_guid);
						int amount;
						if (itemByGuid != null)
						{
							// The amount shown is the returned stack minus the stack already in
							// the bag, so 3 held and 5 returned shows 2. An item not held shows
							// its full stack. This has to run before RecieveRewardItem updates the
							// bag.
							amount = (int)item2.stack - (int)itemByGuid.stack;
						}
						else
						{
							amount = (int)item2.stack;
						}
						instance3.ResultCome(true, item2, true, amount);
					}
					instance3.RefreshGrid();
					instance2.RecieveRewardItem(list2);
				}
				break;
			// Mode 2 starts a new opponent search. Other non-zero modes do nothing more.
			case 2:
				new EvtSearchOpponent();
				break;
			}
		}
	}
}

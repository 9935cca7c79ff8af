/*
 * Lets the player share a battle record to the empire or to the world. Init stores the battle id
 * and reads the share item count and the last share time. Update keeps both buttons disabled with
 * a countdown until more than ShareTime has passed since that time. Each share runs the same gate
 * check, fetches the replay record, copies result, opponent and sender details into a request, and
 * closes the panel. A world share also needs an item and a confirmation, and it consumes the item
 * through an item-use event.
 */
using ValvaTix;
using EZProtocol;
using UnityEngine;
using System;
using ValvaTix.Replay;

public class ShareLogUI : MonoBehaviour
{
	/// <summary>
	/// Compared directly against the difference of server time stamps.
	/// </summary>
	private const int ShareTime = 30 * 60;

	public UILabel lblNum;
	public UIButtonEx btnShareWorld;

	public UIInput iptMessage;

	public UIButtonEx btnShareEmpire;
	public UILabel lblLeftTime;

	private string mBattleId;
	private WorseInt mItemNum = 0;
	private long mLastSaveTimeStamp;

	public void Init(string id)
	{
		mBattleId = id;
		gameObject.SetActive(true);
		mItemNum = XCItemDataManager.Instance.GetItemCount("2040003");
		lblNum.text = "x" + mItemNum;
		if (mItemNum == 0)
		{
			btnShareWorld.Disable();
		}
		else
		{
			btnShareWorld.Enable();
		}

		// The saved stamp is stored relative to a fixed offset, which is added back here and
		// subtracted again when saving. A result ahead of server time resets to 0, which reopens
		// sharing.
		mLastSaveTimeStamp = XCSaveDataManager.instance.LoadTimeStamp(XCSaveDataManager.SAVETIMESTAMP.SendBattleLog) + 1509465600L;
	    if (mLastSaveTimeStamp > EFGlobal.ServerTimeStamp)
	        mLastSaveTimeStamp = 0;

		// Called once so the labels and buttons are right before the first frame.
		Update();
	}

	void Update()
	{
		var diff = (int)(EFGlobal.ServerTimeStamp - mLastSaveTimeStamp);
		// With ShareTime 1800 and diff 1000, the label shows the remaining 800 in short form, and
		// both buttons stay off.
		if (diff > ShareTime)
		{
			lblLeftTime.text = string.Empty;
			btnShareEmpire.Enable();
			// World share is re-enabled only when the item is owned.
			if (mItemNum > 0)
			{
				btnShareWorld.Enable();
			}
		}
		else
		{
			lblLeftTime.text = COCLocalization.L.MSG_Left + EFUtility.ConvertToStringShort(ShareTime - diff);
			btnShareEmpire.Disable();
			btnShareWorld.Disable();
		}
	}

	void OnClickShareEmpire()
	{
		var record = CheckAndGetRecord();
		if (record == null) return;
		var oppo = record.Opponent;
		var sendInfo = new CSBattleLogUnion();
		sendInfo.battleId = record.Id;
		sendInfo.battleResult = record.Destroy;
		sendInfo.hornerPoint = oppo.APChange;
		sendInfo.targetName = oppo.Name;
		if (oppo.HasUnion)
		{
			sendInfo.targetUnionLogo = oppo.Union.Banner;
			sendInfo.targetUnionName = oppo.Union.Name;
			// Converts the opponent union's id to a guild id string.
			sendInfo.targetUnionID = Manager.GUID_BA2S(oppo.Union.ID, Manager.IDType.Guild);
		}
		else
		{
			sendInfo.targetUnionLogo = 0;
			sendInfo.targetUnionName = string.Empty;
			sendInfo.targetUnionID = string.Empty;
		}
		sendInfo.starNum = record.Star;
		sendInfo.battleType = (int)record.Class;
		// The typed message passes through the ban-string filter before sending.
		sendInfo.KeyMessage = EFGlobal.instance.CheckBanString(iptMessage.text);

		var me = XCPlayerManager.Me;
		sendInfo.name = me.GetNickName();
		sendInfo.exp = me.GetExp();
		sendInfo.logoID = (int)me.CurLogo;
		sendInfo.version = record.Version;
		sendInfo.isNpc = record.IsNPC;
		if (me.GuildInfo.HasGuild)
		{
			sendInfo.unionID = me.GuildInfo.GuildID;
			sendInfo.job = me.GuildInfo.Job;
		}
		else
		{
			sendInfo.unionID = string.Empty;
		}
		XCSocketMessageCenter.instance.SendBattleLogUnion(sendInfo);

		OnCloseClick();
	}
	void OnClickShareWorld()
	{
		var record = CheckAndGetRecord();
		if (record == null) return;
		// mItemNum is the count read at Init.
		if (mItemNum == 0)
		{
			PopupTips.Push(COCLocalization.L.SHARE_NoItemTips);
		}
		else
		{
			DialogUI.InitComplexR(OnClickWorldShareHandle, COCLocalization.L.CT_UseChatItem);
		}
	}
	void OnClickWorldShareHandle(bool ret)
	{
		if (!ret) return;
		var record = CheckAndGetRecord();
		if (record == null) return;
		var oppo = record.Opponent;
		var sendInfo = new CSBattleLogWorld();
		sendInfo.battleId = record.Id;
		sendInfo.battleResult = record.Destroy;
		sendInfo.hornerPoint = oppo.APChange;
		sendInfo.targetName = oppo.Name;
		if (oppo.HasUnion)
		{
			sendInfo.targetUnionLogo = oppo.Union.Banner;
			sendInfo.targetUnionName = oppo.Union.Name;
			sendInfo.targetUnionID = Manager.GUID_BA2S(oppo.Union.ID, Manager.IDType.Guild);
		}
		else
		{
			sendInfo.targetUnionLogo = 0;
			sendInfo.targetUnionName = string.Empty;
			sendInfo.targetUnionID = string.Empty;
		}
		sendInfo.starNum = record.Star;
		sendInfo.battleType = (int)record.Class;
		sendInfo.KeyMessage = EFGlobal.instance.CheckBanString(iptMessage.text);

		var me = XCPlayerManager.Me;
		sendInfo.name = me.GetNickName();
		sendInfo.exp = me.GetExp();
		sendInfo.logoID = (int)me.CurLogo;
		// Shifts the server id left by 8 bits, so 3 becomes 768.
		sendInfo.serverID = me.SERVER_ID << 8;
		if (me.GuildInfo.HasGuild)
		{
			sendInfo.unionID = me.GuildInfo.GuildID;
			sendInfo.unionName = me.GuildInfo.GuildName;
			sendInfo.unionLogo = me.GuildInfo.BannerId;
			sendInfo.job = me.GuildInfo.Job;
		}
		else
		{
			sendInfo.unionID = string.Empty;
		}
		sendInfo.version = record.Version;
		sendInfo.isNpc = record.IsNPC;

		var item = XCItemDataManager.Instance.GetItemByCode("2040003");
		// If the item is not found, nothing is sent and no time is saved, but the panel still
		// closes.
		if (item != null)
		{
			var evtUseItem = new EvtInvUseItem();
			evtUseItem.setTargetAndGuid(EvtInvUseItem.ToWhat.FreeChat, 0, item.item_guid, null, sendInfo, 0, 0);
			WorseAgent.PushMessage(evtUseItem);
            // Saved relative to the same offset added back in Init, which starts the cooldown.
            XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.SendBattleLog, (int)(EFGlobal.ServerTimeStamp - 1509465600L));
		}

		OnCloseClick();
	}

	ValvaTix.Replay.Record CheckAndGetRecord()
	{
		var diff = (int)(EFGlobal.ServerTimeStamp - mLastSaveTimeStamp);
		// Same gate as Update: null until diff exceeds ShareTime, so every share click during the
		// cooldown does nothing.
		if (diff <= ShareTime) return null;
		return ValvaTix.Replay.Manager.GetRecord(mBattleId);
	}

	void OnCloseClick()
	{
		gameObject.SetActive(false);
	}
}

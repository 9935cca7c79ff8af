/*
 * Syncs changed empire task progress to the server as union.updateTask and, for claims, grants the
 * reward locally. _GetList collects each dirty task as a 1-based index, id, value and claimed
 * flag, clearing the dirty mark as it goes, so a task is sent again only after it is dirtied
 * again. The parameterless constructor hands itself to WorseAgent.SendMessage even with an empty
 * list. The claim constructor uses PushMessage only when something is dirty. UpdateInBattle
 * instead adds the list to another request's data. Each path leaves IsNeedSync false.
 */
using UnityEngine;
using System.Collections;
using System;

namespace ValvaTix
{
	public class EvtEmpireTaskUpdate : CommonWWWEvent
	{
		bool mIsClaim = false;
		Action mCallback = null;

		public EvtEmpireTaskUpdate()
			: base("union.updateTask", 0)
		{
			// 每次强行请求领取前的同步
			AddData("tasks", _GetList());
			EmpireTaskExtraData.IsNeedSync = false;
			WorseAgent.SendMessage(this);
		}

		public EvtEmpireTaskUpdate(bool isClaim, Action callback = null)
			: base("union.updateTask", 0)
		{
			ArrayList list = _GetList();
			// With nothing dirty, no mask is shown, the callback is not stored and the event is
			// not pushed, but IsNeedSync is still cleared.
			if (list.Count > 0)
			{
				AddData("tasks", list);
				mIsClaim = isClaim;
				mCallback = callback;
				if (mIsClaim) ProcessingMask.Show();
				WorseAgent.PushMessage(this);
			}
			EmpireTaskExtraData.IsNeedSync = false;
		}

		// 获取需要发送给服务器的所有有所改变的数据
		private static ArrayList _GetList()
		{
			ArrayList attach = new ArrayList();
			EmpireTaskSingleData[] data = EmpireTaskExtraData.Instance.m_TaskData;
			for (int i = 0; i < data.Length; ++i)
			{
				EmpireTaskSingleData task = data[i];
				if (task.mIsDirty)
				{
					attach.Add(new Hashtable()
					{
						{"index", i + 1},
						{"id", task.Id},
						{"value", task.Value},
						{"claimed", task.mState == EmpireTaskSingleData.State.Complete}
					});
					task.mIsDirty = false;
				}
			}

			return attach;
		}

		public static void UpdateInBattle(Hashtable sendData)
		{
			// Adds tasks only when a sync is pending; an empty list adds no tasks key.
			if (EmpireTaskExtraData.IsNeedSync)
			{
				ArrayList list = _GetList();
				if (list.Count > 0) sendData.Add("tasks", list);

				EmpireTaskExtraData.IsNeedSync = false;
			}
		}

		protected override void response(int code)
		{
			if (mIsClaim)
			{
				switch (code)
				{
					case WWWManager.NO_ERROR:
						EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_ET_SM_CLAIM, Color.green);
						if (RecvData.ContainsKey("star"))
						{
							EmpireTaskExtraData.Instance.m_Pep = GetInteger("star");
							XCPlayerManager.instance.guildDetail.Stars = GetInteger("empire_star");
							EmpireDataCache.RemoveGuildDetailData(XCPlayerManager.instance.Player.GuildInfo.GuildID);
						}

						// 领取成功后，如果进度满足，直接将奖励给予玩家
						EmpireTaskExtraData managerData = EmpireTaskExtraData.Instance;
						int index = 0;
						foreach (EmpireTaskSingleData claim in managerData.m_TaskData)
						{
							// Grants the first task that is Complete and has reached its target,
							// then breaks, so each claim response rewards one task; index counts
							// the slots checked and goes into the logged event.
							if (claim.mState == EmpireTaskSingleData.State.Complete &&
								claim.Value >= claim.mCompleteValue)
							{
								claim.mState = EmpireTaskSingleData.State.Claimed;
								managerData.EventScore += claim.RewardScore;
								XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
								// Gold and food go through ChangeResource with the same extra
								// arguments; gems are overwritten only when the task offers
								// diamonds and the server returned a gem count.
								buildSceneManager.ChangeResource(Resource.RESOURCE_Gold, claim.mRewardGold, 10, true);
								buildSceneManager.ChangeResource(Resource.RESOURCE_Food, claim.mRewardFood, 10, true);
								if (claim.mDifficultyData.m_RewardDiamond > 0 && RecvData.ContainsKey("gem"))
									XCPlayerManager.instance.Player.InitGem(GetInteger("gem"));
								FlurryManager.LogEvent(
									FlurryManager.EventType.EmpireTaskComplete,
									index.ToString(),
									EFCamera.instance.buildSceneManager.townCenter.level.ToString(),
									claim.Id.ToString());
								break;
							}
							++index;
						}

						// Decremented once per successful claim, even if no matching task was
						// found above.
						EmpireTaskExtraData.sClaimableCount--;
						BrareVioManager.instance.buildUI.UpdateAchievementAndTaskClaimable();
						if (null != mCallback) mCallback();
						break;
					case WWWManager.ERROR_EF_NOEMPIRE:
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CLAIM + " " + COCLocalization.L.IET_ET_E_NOEMPIRE);
						XCGuildManager.instance.ClearGuildInfo(XCPlayerManager.instance.Player);
						break;
					case WWWManager.ERROR_ET_DISABLE:
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CLAIM + " " + COCLocalization.L.IET_ET_E_DISABLE);
						EmpireTaskExtraData.Instance.m_NeedRequest = true;
						break;
					case WWWManager.ERROR_ET_UNPURCHASED:
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CLAIM + " " + COCLocalization.L.IET_ET_E_UNPURCHASED);
						EmpireTaskExtraData.Instance.m_NeedRequest = true;
						break;
					case WWWManager.ERROR_ET_INDEX:
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CLAIM + " " + COCLocalization.L.IET_ET_E_INDEX);
						break;
					case WWWManager.ERROR_ET_GEM_INVALID:
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CLAIM + " " + COCLocalization.L.IET_ET_E_CHANGE);
						EmpireTaskExtraData.Instance.m_NeedRequest = true;
						break;
					case WWWManager.ERROR_ET_CLAIMED:
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CLAIM + " " + COCLocalization.L.IET_ET_E_CLAIMED);
						EmpireTaskExtraData.Instance.m_NeedRequest = true;
						break;
					default:
						EFGlobal.instance.MessageNeedReset(0, "TaskClaim - " + code);
						break;
				}
				// Unlike the change and purchase events, every claim code, unknown ones included,
				// hides the mask and reopens the task page.
				ProcessingMask.Hide();
				EmpireAndRankUI.instance.Init(EmpireAndRankUI.Page.EmpireTask);
			}
			else
			{
				// Plain syncs leave all handling to the base class.
				base.response(code);
			}
		}
	}
}

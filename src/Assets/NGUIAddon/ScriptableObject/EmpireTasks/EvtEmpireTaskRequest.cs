/*
 * Fetches the task list from the server and copies it into the shared EmpireTaskExtraData
 * singleton, reusing its four task slots and refreshing progress, state and gold and food rewards.
 * RequestAfterRandomSecond sets m_NeedRequest and waits a random delay on a coroutine, then
 * creates a request only if the flag is still set. Every response clears the flag, so any response
 * arriving during the wait cancels the delayed request.
 */
using UnityEngine;
using System.Collections;
using System;

namespace ValvaTix
{
	public class EvtEmpireTaskRequest : CommonWWWEvent
	{
		Action mCallback = null;

		public EvtEmpireTaskRequest()
			: base("union.getTasks")
		{
		}

		public EvtEmpireTaskRequest(Action callback)
			: this()
		{
			mCallback = callback;
			// The mask is shown only on this callback path and is hidden in response once the
			// callback has run.
			ProcessingMask.Show();
		}

		protected override void response(int code)
		{
			EmpireTaskExtraData data = EmpireTaskExtraData.Instance;
			switch (code)
			{
				case WWWManager.NO_ERROR:
					// 解析服务器数据
					ArrayList array = GetArrayList("tasks");
					int count = array.Count;
					// With fewer than four entries the slots are dropped; the callback still runs
					// and the flag is still cleared.
					if (count < 4)
					{
						// 空数据，显示为Loading请求状态
						data.m_TaskData = null;
						break;
					}
					else if (null == data.m_TaskData)
					{
						data.m_TaskData = new EmpireTaskSingleData[4];
					}

					data.mRefreshTime = GetInteger("time");
					// Floor for each reward; for example a factor of 0.5 on a base of 150 gives
					// 75, which a floor of 100 raises to 100.
					int shit = (int)EmpireTaskPredefinedData.Instance.m_RewardMinValue;
					int numClaimableTask = 0;
					for (int i = 0; i < count; ++i)
					{
						Hashtable h = WWWMessage.GetHashtable(array[i]);
						EmpireTaskSingleData t = data.m_TaskData[i];
						if (null == t)
						{
							t = new EmpireTaskSingleData();
							data.m_TaskData[i] = t;
						}
						int id = WWWMessage.GetInteger(h["id"]);
						t.SetId(id);
						t.mTownHallLevel = WWWMessage.GetInteger(h["th"]);
						t.mHonorValue = WWWMessage.GetInteger(h["achieve"]);
						t.mChangeTimes = WWWMessage.GetInteger(h["change"]);
						t.mConfigData = EmpireTaskPredefinedData.GetConfigData(id, out t.mDifficultyData);
						// A difficulty whose completion value equals the NoData state forces
						// NoData, ignoring the server's state.
						if (t.mDifficultyData.m_CompleteValue == (int)EmpireTaskSingleData.State.NoData)
						{
							t.mState = EmpireTaskSingleData.State.NoData;
						}
						else
						{
							t.mState = (EmpireTaskSingleData.State)WWWMessage.GetInteger(h["state"]);
						}
						int readValue = WWWMessage.GetInteger(h["value"]);
						int completeValue = t.CompleteValue;
						// 任务进度值
						t.Value = readValue;
						// 任务通过值
						t.mCompleteValue = completeValue;

						// 资源奖励
						int resourceRewardBase = t.ResourceRewardBase;
						int gold = Mathf.RoundToInt(t.mConfigData.m_RewardGoldFactor * resourceRewardBase);
						int food = Mathf.RoundToInt(t.mConfigData.m_RewardFoodFactor * resourceRewardBase);
						// 任务的奖励至少为任务奖励下限
						if (gold < shit) gold = shit;
						if (food < shit) food = shit;
						t.mRewardGold = gold;
						t.mRewardFood = food;

						t.mPurchaser = WWWMessage.GetString(h["nickname"]);
						t.mIsDirty = false;

						// 统计当前可领取的任务数量，将变动通知主界面
						if (t.mState == EmpireTaskSingleData.State.Complete &&
							readValue >= completeValue) ++numClaimableTask;
					}

					// A task counts as claimable only when it is Complete and its progress has
					// reached its completion value; the build UI is refreshed only when this count
					// changes.
					if (numClaimableTask != EmpireTaskExtraData.sClaimableCount)
					{
						EmpireTaskExtraData.sClaimableCount = numClaimableTask;
						BrareVioManager.instance.buildUI.UpdateAchievementAndTaskClaimable();
					}
					break;
				case WWWManager.ERROR_EF_NOEMPIRE:
					XCGuildManager.instance.ClearGuildInfo(XCPlayerManager.instance.Player);
					break;
				default:
					EFGlobal.instance.MessageNeedReset(0, "TaskRequest - " + code);
					break;
			}

			// Clearing the callback ensures it runs only once.
			if (null != mCallback)
			{
				mCallback();
				mCallback = null;
				ProcessingMask.Hide();
			}
			data.m_NeedRequest = false;
		}

		public static void RequestAfterRandomSecond(float min, float max)
		{
			EmpireTaskExtraData.Instance.m_NeedRequest = true;
			float time = UnityEngine.Random.Range(min, max);
			EFGlobal.instance.StartCoroutine(CoDoRequest(time));
		}

		private static IEnumerator CoDoRequest(float time)
		{
			yield return new WaitForSeconds(time);
			if (EmpireTaskExtraData.Instance.m_NeedRequest)
			{
				new EvtEmpireTaskRequest();
			}
		}
	}
}

/*
 * Asks the server to replace one empire task and shows the processing mask while waiting. The
 * request sends a 1-based slot and the change count the task would reach; e.g. array index 2 after
 * two earlier changes sends index 3 and change 3. Success overwrites gems and sets m_NeedRequest.
 * Each known error shows a dialog and corrects the matching local state. Handled codes then hide
 * the mask and reopen the empire task page. An unhandled code calls MessageNeedReset and returns,
 * so the mask stays shown.
 */
using UnityEngine;

namespace ValvaTix
{
	public class EvtEmpireTaskChange : CommonWWWEvent
	{
		WorseInt mIndex;

		public EvtEmpireTaskChange(int index_in_array)
			: base("union.changeTask")
		{
			AddData("index", index_in_array + 1);
			AddData("change", EmpireTaskExtraData.Instance.m_TaskData[index_in_array].mChangeTimes + 1);
			mIndex = index_in_array;
			ProcessingMask.Show();
		}

		protected override void response(int code)
		{
			switch (code)
			{
				case WWWManager.NO_ERROR:
					{
						int diamond = GetInteger("gem");
						XCPlayerManager playerManager = XCPlayerManager.instance;
						playerManager.Player.InitGem(diamond);
						EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_ET_SM_CHANGE, Color.green);
						EmpireTaskExtraData.Instance.m_NeedRequest = true;
						EmpireTaskSingleData data = EmpireTaskExtraData.Instance.m_TaskData[(int)mIndex];
						FlurryManager.LogEvent(
							FlurryManager.EventType.EmpireTaskChange,
							mIndex.ToString() + (data.mChangeTimes + 1).ToString(),
							EFCamera.instance.buildSceneManager.townCenter.level.ToString(),
							data.Id.ToString());
					}
					break;
				case WWWManager.ERROR_DIAMOND:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CHANGE + " " + COCLocalization.L.IET_ET_E_NODIAMOND);
					// 显示已有的钻石数
					{
						int diamond = GetInteger("gem");
						XCPlayerManager playerManager = XCPlayerManager.instance;
						playerManager.Player.InitGem(diamond);
					}
					break;
				case WWWManager.ERROR_EF_NOEMPIRE:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CHANGE + " " + COCLocalization.L.IET_ET_E_NOEMPIRE);
					XCGuildManager.instance.ClearGuildInfo(XCPlayerManager.instance.Player);
					break;
				case WWWManager.ERROR_ET_DISABLE:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CHANGE + " " + COCLocalization.L.IET_ET_E_DISABLE);
					// The slot's local state is set to the server's verdict so the task page
					// reopened below shows it.
					EmpireTaskExtraData.Instance.m_TaskData[(int)mIndex].mState = EmpireTaskSingleData.State.Disable;
					break;
				case WWWManager.ERROR_ET_UNPURCHASED:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CHANGE + " " + COCLocalization.L.IET_ET_E_UNPURCHASED);
					EmpireTaskExtraData.Instance.m_TaskData[(int)mIndex].mState = EmpireTaskSingleData.State.Lock;
					break;
				case WWWManager.ERROR_ET_CHANGE:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_CHANGE + " " + COCLocalization.L.IET_ET_E_CHANGE);
					{
						int index = (int)mIndex;
						// The server's count replaces the local one, so a retry sends the count
						// plus one from the server's number.
						int change = GetInteger("change");
						EmpireTaskExtraData.Instance.m_TaskData[index].mChangeTimes = change;
					}
					break;
				default:
					EFGlobal.instance.MessageNeedReset(0, "TaskChange - " + code);
					return;
			}
			ProcessingMask.Hide();
			EmpireAndRankUI.instance.Init(EmpireAndRankUI.Page.EmpireTask);
		}
	}
}

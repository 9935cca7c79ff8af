/*
 * Buys one empire task slot with a chosen PurchaseType through union.buyTask, keeping the slot
 * index and type for the response. The request sends a 1-based index and the type's number. On
 * success, gems and guild stars are overwritten only when returned, and a Diamond purchase also
 * adds the slot's predefined honor to achievement points before m_NeedRequest is set. Failures
 * show a dialog, and some also sync gems or stars or clear guild info. Handled codes hide the mask
 * and reopen the task page; an unhandled code calls MessageNeedReset and returns with the mask
 * still shown.
 */
using UnityEngine;

namespace ValvaTix
{
	public class EvtEmpireTaskPurchaseTask : CommonWWWEvent
	{
		/// <summary>
		/// These numbers are sent as the type field, so changing them changes what the server
		/// receives.
		/// </summary>
		public enum PurchaseType
		{
			Diamond = 1,
			Pep = 2,
			Gold = 3,
		};

		private WorseInt mIndex;
		private PurchaseType mType;

		public EvtEmpireTaskPurchaseTask(int index_in_array, PurchaseType type)
			: base("union.buyTask")
		{

			mIndex = index_in_array;
			mType = type;
			AddData("index", index_in_array + 1);
			AddData("type", (int)type);
			ProcessingMask.Show();
		}

		protected override void response(int code)
		{
			switch (code)
			{
				case WWWManager.NO_ERROR:
					{
						XCPlayerManager playerManager = XCPlayerManager.instance;
						if (RecvData.ContainsKey("gem"))
						{
							int gem = GetInteger("gem");
							playerManager.Player.InitGem(gem);
						}

						if (RecvData.ContainsKey("star"))
						{
							int pep = GetInteger("star");
							playerManager.guildDetail.Stars = pep;
						}

						if (mType == PurchaseType.Diamond)
						{
							// 获取即时完成时，增加成就点数
							int honor = EmpireTaskPredefinedData.Instance.m_PurchaseData[mIndex].m_RewardHonor;
							playerManager.Player.InitAcheivePoint(
								playerManager.Player.GetAcheivePoint() + honor);
						}

						EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_ET_SM_PURCHASE, Color.green);
						EmpireTaskExtraData.Instance.m_NeedRequest = true;
						FlurryManager.LogEvent(
							FlurryManager.EventType.EmpireTaskUnlock,
							mIndex.ToString() + mType.ToString(),
							EFCamera.instance.buildSceneManager.townCenter.level.ToString());
					}
					break;
				case WWWManager.ERROR_DIAMOND:
					{
						int gem = GetInteger("gem");
						XCPlayerManager playerManager = XCPlayerManager.instance;
						playerManager.Player.InitGem(gem);
						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_NODIAMOND);
					}
					break;
				case WWWManager.ERROR_POPULARITY:
					{
						// The start value is always overwritten below, so the dialog shows the
						// shortfall; e.g. a price of 500 with 320 stars shows 180.
						int pepForNeed = int.MaxValue;
						{
							{
								int pep = GetInteger("star");
								XCPlayerManager playerManager = XCPlayerManager.instance;
								playerManager.guildDetail.Stars = pep;
								pepForNeed = EmpireTaskPredefinedData.Instance.m_PurchaseData[mIndex].m_Pep - pep;
							}
						}

						EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " +
							string.Format(COCLocalization.L.IET_ET_E_NOPEP, pepForNeed));
					}
					break;
				case WWWManager.ERROR_EF_NOEMPIRE:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_NOEMPIRE);
					XCGuildManager.instance.ClearGuildInfo(XCPlayerManager.instance.Player);
					break;
				case WWWManager.ERROR_ET_PURCHASED:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_PURCHASED);
					// This error and ERROR_ET_PARENT set m_NeedRequest as success does; the type,
					// index, data and job errors only show their dialog.
					EmpireTaskExtraData.Instance.m_NeedRequest = true;
					break;
				case WWWManager.ERROR_ET_PARENT:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_PREVIOUS_UNP);
					EmpireTaskExtraData.Instance.m_NeedRequest = true;
					break;
				case WWWManager.ERROR_ET_TYPE:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_TYPE);
					break;
				case WWWManager.ERROR_ET_INDEX:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_INDEX);
					break;
				case WWWManager.ERROR_TECH_DATA_INVALID:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_EXP);
					break;
				case WWWManager.ERROR_ET_NOJOB:
					EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IET_ET_EM_PURCHASE + " " + COCLocalization.L.IET_ET_E_JOB);
					break;
				default:
					EFGlobal.instance.MessageNeedReset(0, "TaskUnlock - " + code);
					return;
			}
			ProcessingMask.Hide();
			EmpireAndRankUI.instance.Init(EmpireAndRankUI.Page.EmpireTask);
		}
	}
}

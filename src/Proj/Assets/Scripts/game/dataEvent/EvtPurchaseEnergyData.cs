/// <summary>
/// 개별 통신 정보 클래스
/// </summary>
using UnityEngine;
using COCLocalization;

namespace ValvaTix
{
    /// <summary>
    /// 에너지 구매 요청
    /// 에너지 구매후 갖고있는 보석 개수가 갱신돼야 함
    /// </summary>
    [CustomAttributes.DiamondApiConsume]
    public class EvtPurchaseEnergyData : CommonWWWEvent
    {
        /// <summary>
        /// Uses the same "api.singlePlay" endpoint as the level-result request; the "m" value of 3
        /// (versus 2 there) marks this request as an energy purchase.
        /// </summary>
        public EvtPurchaseEnergyData()
            : base("api.singlePlay")
        {
            AddData("m", 3);
        }

        // 응답 처리
        protected override void response(int code)
        {
            // The overlay is hidden before the switch, so it is dismissed whatever code the server
            // returns.
            ProcessingMask.Hide();
            switch (code)
            {
                case 0:
                    // The server's "ecu" value replaces the local energy count outright; it is not
                    // added to it.
                    int errorcode = this.GetInteger("ecu");
                    SinglePlayData.Instance.CurrentEnergy = errorcode;
                    XCPlayerManager.Me.InitGem(this.GetInteger("gem"));

                    BattleChooseUI.RefreshEnergyString(true);
					FlurryManager.LogEvent(FlurryManager.EventType.SingleChallengeChance,	new string[]{XCBuildSceneManager.MyTowncenterLevel.ToString()});
                    break;
                // On -2 the purchase failed, but the gem total is still resynced from the server
                // before the tip is shown.
                case -2:
                    XCPlayerManager.Me.InitGem(this.GetInteger("gem"));
                    PopupTips.Push(L.IBT_PURCHASEENERGYFAIL);
                    break;
                default:
                    EFGlobal.instance.MessageNeedReset(code, "0");
                    break;
            }
        }
    }
}

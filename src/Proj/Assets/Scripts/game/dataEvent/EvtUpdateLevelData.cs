/*
 * Sends the outcome of a single-play stage (gold, oil, stars, stage id and difficulty) and applies
 * the server's reply. The constructor splits the packed stage value into id and difficulty and
 * keeps it with the star count for the reply. On success, response clamps resources, collects
 * loot, spends one energy and stores stars only above the stage's recorded best, then updates
 * achievements and tasks. Every code ends in ResultUI.ResultCome.
 */
using System.Collections.Generic;
using UnityEngine;
using COCLocalization;

namespace ValvaTix
{
    public class EvtUpdateLevelData : CommonWWWEvent
    {
        private WorseInt _s;
        private WorseInt _idxdif;

        public EvtUpdateLevelData(int g, int f, int s)
            : base("api.singlePlay")
        {
            AddData("m", 2);
            _s = s;
            // Captured here so response unpacks the same packed stage value that was sent.
            _idxdif = EFGameManager.instance.single;
            int dif;
            int id = RuntimeSingle.Unpack(_idxdif, out dif);
            AddData("gold", g);
			AddData("oil", f);
			AddData("star", s); // 단순 전송
            AddData("id", id);
            AddData("dif", dif);
        }

        // 전투종료시 응답 처리
        protected override void response(int code)
        {
            List<Item> items = null;
            switch (code)
            {
                case 0:
                    setRes();
                    items = XCItemDataManager.CollectLoots(this);
                    SinglePlayData d = SinglePlayData.Instance;
                    int s = _s;

                    // energy consuming
                    d.CurrentEnergy--;
                    // Energy is decremented locally, not taken from the server reply, and the
                    // display is refreshed right after.
                    BattleChooseUI.RefreshEnergyString(true);

					// 별에 대한 처리(별 획득은 Challenge 에만 영속적으로 저장하고, 획득 보상은 추가 획득일 경우에만 지급한다)
                    int diff;
                    int id = RuntimeSingle.Unpack(_idxdif, out diff);
                    var v = SinglePlayData.GetChallenge(id, diff);
                    // With a recorded best of 1 and s = 3, addstar is 2: the challenge keeps 3 and
                    // NormalStar (diff 0) grows by 2. With s = 1 nothing changes. Other
                    // difficulties update only the challenge, not a total.
                    var addstar = s - v.Star;
                    if (addstar > 0)
                    {
                        v.Star = s;
                        switch (diff)
                        {
                            case 0: d.NormalStar += addstar; break;
                            case 1: d.HardStar += addstar; break;
                        }
                    }

                    // 업적
					if (diff == 0) AchievementPreData.UpdateAchievementMax(3, (int)d.NormalStar);
                    // Only a result with at least one star counts toward tasks.
                    if (s > 0) RuntimeTask.OnSingleComplete(id, diff);

					// Flurry
					FlurryManager.LogEvent(FlurryManager.EventType.SingleBattle, new string[] { id + "_" + diff, s > 0 ? "True" : "False", XCBuildSceneManager.MyTowncenterLevel.ToString()});
                    break;
                // On -1 resources are still synced and a tip shown, but no energy is spent.
                case -1:
                    setRes();
					EFGlobal.instance.popupTips.PushTip(L.IET_EMPIRECHALL_NOCOUNT);
                    break;
                default:
                    EFGlobal.instance.MessageNeedReset(code, "0");
                    break;
            }
			// items is set only on success, so failures and empty loot pass null.
			ResultUI.instance.ResultCome(code == 0, (items!=null && items.Count > 0) ? items[0] : null);
        }

        /// <summary>
        /// Server gold and oil are clamped to [0, max]; gold 12000 with a max of 10000 becomes
        /// 10000.
        /// </summary>
        void setRes()
        {
            MePlayerData me = XCPlayerManager.Me;
            int sclg = this.GetInteger("gold");
            int sclf = this.GetInteger("oil");
            me.InitGold(Mathf.Clamp(sclg, 0, me.GetGoldMax()));
            me.InitFood(Mathf.Clamp(sclf, 0, me.GetFoodMax()));
        }
    }
}

/*
 * Loads union reward counts once into static arrays shared by every instance. The constructor
 * queues a request only while no detail array exists and none is pending, and sets mLock. decode
 * fills the arrays and the weighted total, then releases the lock. Clear resets everything so the
 * next construction fetches again; OnGameReset only releases the lock.
 */
using System;
using System.Collections;

[ValvaTix.AutoRecycle]
public class EvtGetTopUnionsAwardsDetail : WWWMessage {
    public const int kJobCount = 5;
    private const string kApiName = "event.getUnionReward";
    public static int[] mTopEmpiresAwardsDetail;
    public static int[] mTopEmpiresAwards10pDetail;
    public static int mTotalCount = 0;
    public static int sEffectPlayerCount = 0;
    private static bool mLock = false;

    public EvtGetTopUnionsAwardsDetail() {
        // Constructing while a request is pending, or after a successful load, sends nothing.
        if (mTopEmpiresAwardsDetail == null && !mLock) {
            AddData("api_name", kApiName);
            WorseAgent.PushMessage(this);

            mLock = true;
        }
    }

    public static void OnGameReset() {
        mLock = false;
    }

    public override void decode() {
        base.decode();

        // decode runs base decoding first so RecvData is ready.
        int code = GetInteger("code");
        if (code == 0) {
            ArrayList alAwardsSales = RecvData["reward"] as ArrayList;
            ArrayList alAwards10pSales = RecvData["reward_10"] as ArrayList;

            sEffectPlayerCount = GetInteger("player_count");

            int cAward = alAwardsSales.Count;
            int cAward10p = alAwards10pSales.Count;

            mTotalCount = 0;
            mTopEmpiresAwardsDetail = new int[cAward];
            mTopEmpiresAwards10pDetail = new int[cAward10p];
            // The total counts each "reward" entry once and each "reward_10" entry ten times:
            // reward [3,2] with reward_10 [1] gives 3 + 2 + 10 = 15.
            for (int i = 0; i != cAward; ++i) {
                mTopEmpiresAwardsDetail[i] = Convert.ToInt32(alAwardsSales[i]);
                mTotalCount += mTopEmpiresAwardsDetail[i];
            }

            for (int i = 0; i != cAward10p; ++i) {
                mTopEmpiresAwards10pDetail[i] = Convert.ToInt32(alAwards10pSales[i]);
                mTotalCount += mTopEmpiresAwards10pDetail[i] * 10;
            }
        } else {
            // On failure the detail array becomes empty rather than null, so later constructions
            // send nothing until Clear. The total becomes -1, and the 10p array keeps its old
            // value.
            mTopEmpiresAwardsDetail = new int[0];
            mTotalCount = -1;
        }

        // Released on both paths so that OnGameReset is not needed after a normal reply.
        mLock = false;
    }

    public static void Clear() {
        mTopEmpiresAwardsDetail = null;
        mTopEmpiresAwards10pDetail = null;
        mTotalCount = 0;
        sEffectPlayerCount = 0;
        mLock = false;
    }
}

/*
 * Client requests for a ranked arena: the leaderboard, starting and finishing a challenge, buying
 * challenge tickets and searching for opponents. Results go into the static fields of FAData,
 * which act as the state shared between these events and are read after each supplied callback
 * runs. A challenge runs in order: the start request stores a battle ID and the completion request
 * sends it and clears it. When the start request reports no energy, the ticket purchase is offered
 * through a diamond confirmation prompt.
 */
namespace ValvaTix
{
    using System;
    using System.Collections;
    using CustomAttributes;
    using COCLocalization;
    using CustomPlugins;

    /// <summary>
    /// One leaderboard or opponent row. mEmpireName and mEmpireBanner keep their defaults unless
    /// the server row has exactly seven fields.
    /// </summary>
    public class FALeaderboardData
    {
        public int mRank;
        public string mPlayerGUID;
        public string mPlayerName;
        public string mEmpireName;
        public int mEmpireBanner;
        public int mScore;
        public int mSRank;
    }

    /// <summary>
    /// One recent-battle entry. mIsDefender is true when the entry's first field is -1, and mTime
    /// is read as a 64-bit value.
    /// </summary>
    public class FARecentBattleData
    {
        public bool mIsDefender;
        public string mPlayerGUID;
        public string mPlayerName;
        public string mEmpireName;
        public int mEmpireBanner;
        public int mScore;
        public long mTime;
    }

    [AutoRecycle]
    public struct FAData
    {
        public static FALeaderboardData[] sLeaderboardData;
        public static FARecentBattleData[] sRecentBattleData;
        public static FALeaderboardData[] sOpponentsData;

        public static int sChallengeCount;
        public static long sChallengeCountRefreshTime;
        /// <summary>
        /// Set by a successful start request and cleared when the completion request is built, so
        /// each battle ID is sent at most once.
        /// </summary>
        public static string sCurrentBattleId;

        public static long sAwardTime;

        /// <summary>
        /// Resets the leaderboard, recent battles, challenge count and battle ID, with the refresh
        /// time set to long.MaxValue. sOpponentsData and sAwardTime keep their values.
        /// </summary>
        static void Clear()
        {
            sLeaderboardData = null;
            sRecentBattleData = null;
            sChallengeCount = 0;
            sChallengeCountRefreshTime = long.MaxValue;
            sCurrentBattleId = null;
        }
    }

    public class EvtRequireColosseoData : CommonWWWEvent
    {
        readonly Action _callback;

        public EvtRequireColosseoData(Action callback) : base("leaderboard.getList")
        {
            _callback = callback;
            AddData("type", 3);
            AddData("start", 0);
            AddData("end", 9);
        }

        protected override void response(int code)
        {
            // Called before the code is checked, so it runs for every response code.
            FALeaderboard.Unlock();

            switch (code)
            {
            case 0:
            {
                FAData.sChallengeCount = GetInteger("energy");
                FAData.sChallengeCountRefreshTime = GetLongInteger("time");

                // Each leader is a positional array of rank, player GUID, name, score and the
                // mSRank value. Empire name and banner follow when the row has exactly seven
                // fields.
                ArrayList al = GetArrayList("leaders");
                FAData.sLeaderboardData = new FALeaderboardData[al.Count];

                int i = 0;
                foreach(ArrayList data in al)
                {
                    int argCount = data.Count;

                    FALeaderboardData ld = new FALeaderboardData{
                                                mRank = GetInteger(data[0]),
                                                mPlayerGUID = GetString(data[1]),
                                                mPlayerName = GetString(data[2]),
                                                mScore = GetInteger(data[3]),
                                                mSRank = GetInteger(data[4])
                    };

                    if(argCount == 7)
                    {
                        ld.mEmpireName = GetString(data[5]);
                        ld.mEmpireBanner = GetInteger(data[6]);
                    }

                    FAData.sLeaderboardData[i++] = ld;
                }

                al = GetArrayList("recent");
                FAData.sRecentBattleData = new FARecentBattleData[al.Count];

                i = 0;
                // Unlike leaders, each recent entry arrives as a JSON string and is decoded into
                // an array before the same positional reading.
                foreach(string js in al)
                {
                    ArrayList data = (ArrayList) Json.Decode(js);
                    int argCount = data.Count;

                    FARecentBattleData fd = new FARecentBattleData{
                                                mIsDefender = GetInteger(data[0]) == -1,
                                                mPlayerGUID = GetString(data[1]),
                                                mPlayerName = GetString(data[2]),
                                                mScore = GetInteger(data[3]),
                                                mTime = GetLongInteger(data[4])
                    };

                    if(argCount == 7)
                    {
                        fd.mEmpireName = GetString(data[5]);
                        fd.mEmpireBanner = GetInteger(data[6]);
                    }

                    FAData.sRecentBattleData[i++] = fd;
                }
                // Reversed after filling, so battles received as A, B, C are stored as C, B, A.
                Array.Reverse(FAData.sRecentBattleData);

                // Runs only after both arrays are rebuilt. On any other code the previous data
                // stays and the callback is not called.
                _callback();
                break;
            }
            default:
                EFGlobal.instance.MessageNeedReset(code, "GeL");
                break;
            }
        }
    }

    [DiamondApiConsume]
    public class EvtColosseoChallenge : CommonWWWEvent
    {
        readonly Action<bool> _callback;

        public EvtColosseoChallenge(Action<bool> callback) : base("leaderboard.startbattle")
        {
            _callback = callback;
        }

        protected override void response(int code)
        {
            FALeaderboard.Unlock();

            switch(code)
            {
            case 0:
                FAData.sCurrentBattleId = GetString("b_id");
                // Decremented locally instead of re-read from the server, so 3 challenges left
                // becomes 2.
                FAData.sChallengeCount -= 1;
                _callback(true);
                break;
            case -1:
                // On code -1 the count is zeroed and a diamond purchase is offered. If that
                // purchase succeeds, FALeaderboard.Show is later called with true.
                FAData.sCurrentBattleId = null;
                FAData.sChallengeCount = 0;

                BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(
                new FA_CConfirmUseDiamond_BuyEnergy(FALeaderboard.Show),
                string.Format(L.IBT_PURCHASEENERGYTIP, PvPPredefinedData.Instance.buyChallengeCount)
                );
                _callback(false);
                break;
            case -3:
                // Code -3 zeroes the count like -1 but offers no purchase.
                FAData.sCurrentBattleId = null;
                FAData.sChallengeCount = 0;
                _callback(false);
                break;
            default:
                // Any other code clears the battle ID, so a later completion request sends no
                // stale ID.
                FAData.sCurrentBattleId = null;
                EFGlobal.instance.MessageNeedReset(code, "StB");
                _callback(false);
                break;
            }
        }
    }

    /// <summary>
    /// Confirmation handler for the energy purchase prompt. Its callback is handed on to the
    /// purchase request and receives that request's success result.
    /// </summary>
    [PayByServerInterface]
    class FA_CConfirmUseDiamond_BuyEnergy : GemPromptBox.IConfirmUseDiamond
    {
        readonly Action<bool> _callback;

        internal FA_CConfirmUseDiamond_BuyEnergy(Action<bool> callback)
        {
            _callback = callback;
        }

        public void Confirm()
        {
            // The cost is passed negated to the resource check. When the check fails, nothing is
            // sent and the callback never runs.
            if(EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOURCE_Diamond, -PvPPredefinedData.Instance.buyDiamondCount))
            {
                ProcessingMask.Show(null);
                new EvtPurchaseColosseoChallengeTicket(_callback);
            }
        }

        public int payDiamondCount
        {
            get
            {
                return PvPPredefinedData.Instance.buyDiamondCount;
            }
        }
    }

    public class EvtColosseoChallengeComplete : CommonWWWEvent
    {
        /// <summary>
        /// Called with (true, score) on success, or with (false, response code) on failure.
        /// </summary>
        readonly Action<bool, int> _callback;

        public EvtColosseoChallengeComplete(bool success, Action<bool, int> callback) : base("leaderboard.endbattle")
        {
            // Sends the opponent's GUID, a configured win or loss value and the stored battle ID.
            AddData("id", XCPlayerManager.instance.Opponent.GUID);
            AddData("result", success ? PvPPredefinedData.Instance.pvpWin: PvPPredefinedData.Instance.pvpFailed);
            AddData("b_id", FAData.sCurrentBattleId);
            // Cleared once it has been added to the request data, so a second completion request
            // would send null.
            FAData.sCurrentBattleId = null;

            _callback = callback;
        }

        protected override void response(int code)
        {
            switch(code)
            {
            case 0:
                _callback(true, GetInteger("score"));
                break;
            case -1:
                EFGlobal.instance.dialogUI.InitSimple(L.FA_BATTLEERROR);
                _callback(false, code);
                break;
            case -2:
                EFGlobal.instance.dialogUI.InitSimple(L.FA_BATTLEERROR);
                _callback(false, code);
                break;
            default:
                EFGlobal.instance.MessageNeedReset(code, "EnB");
                _callback(false, code);
                break;
            }
            // Runs after the callback, for every response code.
            FALeaderboard.OnBattleFinished();
        }
    }
	
	public class EvtPurchaseColosseoChallengeTicket : CommonWWWEvent
	{
		readonly Action<bool> _callback;
		
		public EvtPurchaseColosseoChallengeTicket(Action<bool> callback) : base("leaderboard.buyenergy")
		{
			_callback = callback;
		}
		
		protected override void response(int code)
		{
			switch(code)
			{
			case 0:
				// The server's remaining energy and gem total replace the local values.
				FAData.sChallengeCount = GetInteger("energy");
				XCPlayerManager.instance.Player.InitGem(GetInteger("gem"));
				_callback(true);
				break;
			case -1:
				EFGlobal.instance.dialogUI.InitSimple(L.SCM_NOTENOUGHDIOMAND);
				// On -1 the gem total is still synced but the callback is not called. Other codes
				// go to MessageNeedReset, also without the callback.
				XCPlayerManager.instance.Player.InitGem(GetInteger("gem"));
				break;
			default:
				EFGlobal.instance.MessageNeedReset(code, "BuE");
				break;
			}
			// Hides the mask shown by the purchase confirmation, for every code.
			ProcessingMask.Hide();
		}
	}

    public class EvtGetColosseoOpponents : CommonWWWEvent
    {
        readonly Action _callback;

        public EvtGetColosseoOpponents(Action callback) : base("leaderboard.searchHero")
        {
            _callback = callback;
        }

        protected override void response(int code)
        {
            FALeaderboard.Unlock();

            switch (code)
            {
            case 0:
                ArrayList al = GetArrayList("list");
                // Allocated before the empty check, so an empty reply leaves a zero-length array
                // instead of the previous opponents. The callback still runs in that case, after a
                // dialog.
                FAData.sOpponentsData = new FALeaderboardData[al.Count];

                if (al.Count == 0)
                {
                    EFGlobal.instance.dialogUI.InitSimple(L.IRT_NO_OPPONENT);
                    _callback();
                    return;
                }

                int i = 0;
                foreach (ArrayList data in al)
                {
                    int argCount = data.Count;

                    FALeaderboardData ld = new FALeaderboardData{
                    mRank = GetInteger(data[0]),
                    mPlayerGUID = GetString(data[1]),
                    mPlayerName = GetString(data[2]),
                    mScore = GetInteger(data[3]),
                    mSRank = GetInteger(data[4])
                    };

                    if(argCount == 7)
                    {
                        ld.mEmpireName = GetString(data[5]);
                        ld.mEmpireBanner = GetInteger(data[6]);
                    }

                    FAData.sOpponentsData[i++] = ld;
                }
                // Sorted by ascending rank whatever the server order, so ranks 12, 3, 7 become 3,
                // 7, 12.
                Array.Sort(FAData.sOpponentsData, (a, b)=>a.mRank.CompareTo(b.mRank));
                _callback();
                break;
            default:
                EFGlobal.instance.MessageNeedReset(code, "GeO");
                break;
            }
        }
    }
}

/*
 * Asks the server to level up the player's union. The constructor sends the current level and
 * shows the processing mask; response applies or reports the result code and then hides the mask.
 * UpdateEmpireLevel pushes the stored level to the chat label and guild detail and drops the
 * cached guild detail. LevelupPep gives the star cost for the current level.
 */
using COCLocalization;

namespace ValvaTix
{
    public class EvtEmpireLevelup : CommonWWWEvent
    {
        public EvtEmpireLevelup() : base("union.levelUp")
        {
            AddData("level", XCPlayerManager.instance.Player.GuildInfo.Level);
            ProcessingMask.Show(null);
        }

        protected override void response(int code)
        {
            switch(code)
            {
            case 0:
                {
                    // The cost is subtracted before Level is incremented, so it is priced at the
                    // level being left. Swapping these lines would charge the next level's cost.
                    XCPlayerManager.instance.guildDetail.Stars -= LevelupPep;
                    GuildInfoData playerInfo = XCPlayerManager.instance.Player.GuildInfo;
                    playerInfo.Level++;
                    UpdateEmpireLevel();

                    EFGlobal.instance.popupTips.PushTip(string.Format(L.IET_ET_SM_LEVELUP, playerInfo.Level), UnityEngine.Color.green);
                }
                break;
            case -2:
                // -2 replaces the local star count with the server's; -24 adopts the server's
                // level and refreshes the displays; -11 clears the player's guild info.
                int star = GetInteger("star");
                XCPlayerManager.instance.guildDetail.Stars = star;
                EFGlobal.instance.dialogUI.InitSimple(L.IET_ET_EM_LEVELUP + " " + L.IET_ET_E_NOPEP);
                break;
            case -11:
                EFGlobal.instance.dialogUI.InitSimple(L.IET_ET_EM_LEVELUP + " " + L.IET_ET_E_NOEMPIRE);
                XCGuildManager.instance.ClearGuildInfo(XCPlayerManager.instance.Player);
                break;
            case -24:
                int level = GetInteger("level");
                XCPlayerManager.instance.Player.GuildInfo.Level = level;
                UpdateEmpireLevel();
                EFGlobal.instance.dialogUI.InitSimple(L.IET_ET_EM_LEVELUP + " " + string.Format(L.IET_ET_E_LEVELUPED, level));
                break;
            case -25:
                EFGlobal.instance.dialogUI.InitSimple(L.IET_ET_EM_LEVELUP + " " + L.IET_ET_E_LEVELMAX);
                break;
            case -31:
                EFGlobal.instance.dialogUI.InitSimple(L.IET_ET_EM_LEVELUP + " " + L.IET_ET_E_JOB);
                break;
            // Any other code resets the client, with the code in the message.
            default:
                EFGlobal.instance.MessageNeedReset(0, "Levelup - " + code);
                break;
            }

            // Runs after every case, so the mask shown by the constructor is always hidden.
            ProcessingMask.Hide();
        }

        public static void UpdateEmpireLevel()
        {
            GuildInfoData playerInfo = XCPlayerManager.instance.Player.GuildInfo;
            int level = playerInfo.Level;
            XCChatManager.instance.m_UnionLevel.text = level.ToString();
            XCPlayerManager.instance.guildDetail.Level = level;
            // Drops the cached guild detail stored under this guild id.
            EmpireDataCache.RemoveGuildDetailData(playerInfo.GuildID);
        }

        public static int LevelupPep
        {
            get
            {
                // Below level cfg[3] the cost is cfg[0]·L²+cfg[1]·L+cfg[2]; from there on it is
                // cfg[4]·L+cfg[5]. With cfg {1,2,3,5,10,4}, level 2 costs 4+4+3=11 and level 6
                // costs 64. The array needs at least six entries.
                int[] cfg = EmpireTaskPredefinedData.Instance.m_LevelUpFactor;
                int level = XCPlayerManager.instance.Player.GuildInfo.Level;
                if (level < cfg[3]) {
                    return cfg[0] * level * level + cfg[1] * level + cfg[2];
                }
                return cfg[4] * level + cfg[5];
            }
        }
    }
}

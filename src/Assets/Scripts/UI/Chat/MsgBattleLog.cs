/*
 * Fills a union-chat battle report row from an SCBattleLogUnion message and lets the player replay
 * that battle. Init copies the battle id, version and NPC flag into fields. It then fills the
 * labels, stars and popup buttons, and sets Height from the message text. A replay click compares
 * the stored version with the client's and may ask for confirmation. It then fades in a cloud
 * screen and, when the fade ends, hands the stored data to the replay builder.
 */
using EZProtocol;
using UnityEngine;

public class MsgBattleLog : MsgBase
{
    /// <summary>
    /// Row height with no message text; Init adds the measured message height on top.
    /// </summary>
    protected const float CBaseHeight = 82f + 88f;

    public UILabelEx lbNameTarget;          // 对方昵称
    public UILabelEx lblUnionNameTarget;     // 对方公会名字
    public UISprite sprUnionIconTarget;      // 对方公会图标
    public UILabelEx lblResult;              // 战报结果
    public UILabelEx lblHorner;              // 荣誉
    public UILabelEx lblBattleType;          // 描述攻防类型
    public GameObject[] hornerSpr;

    private string mBattleId;//战报_BattleID;
    private int curVersion;                      // 服务器版本号
    /// <summary>
    /// Kept from the message so CloudFadeInEnd can pass it on after the fade.
    /// </summary>
    private bool mIsNpc;

    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);
        // The job text comes from the sender's rank and is set before the switch, so it applies
        // whatever mt is.
        m_ExtraInfo.text = CocUIUtility.ConvertJob(gm.c2_player_rank);

        switch (mt)
        {
            case XCChatManager.MsgType.BattleLog:
                {
                    // A hard cast: a message of another type under BattleLog throws
                    // InvalidCastException.
                    var m = (SCBattleLogUnion)gm;
                    mBattleId = m.battleId;
                    curVersion = m.version;
                    m_Message.text = m.e_message;
                    lbNameTarget.text = m.targetName;
                    mIsNpc = m.isNpc;

                    // With no target union the icon is hidden and the name cleared, so no earlier
                    // values stay shown.
                    if (string.IsNullOrEmpty(m.targetUnionID))
                    {
                        sprUnionIconTarget.gameObject.SetActive(false);
                        lblUnionNameTarget.text = string.Empty;
                    }
                    else
                    {
                        sprUnionIconTarget.gameObject.SetActive(true);
                        // The icon sprite name is "ES" followed by the union logo value.
                        sprUnionIconTarget.spriteName = "ES" + m.targetUnionLogo;
                        lblUnionNameTarget.text = m.targetUnionName;
                    }

                    // Set battle times
                    lblResult.text = m.battleResult + "%";

                    // Set battle horner
                    lblHorner.text = m.hornerPoint.ToString();

                    // Set descript battleType
                    // m.battleType == 1 进攻 
                    // m.battleType == 0 防守
                    if ( m.battleType == 0)
                    {
                        lblBattleType.text = COCLocalization.L.MSG_Defence;
                    }
                    else
                    {
                        lblBattleType.text = COCLocalization.L.MSG_Attack;
                    }


                    // All three stars are shown first, then hidden from index 2 down to starNum;
                    // for starNum 1, indices 2 and 1 are hidden and one star stays lit, and
                    // starNum 3 or more hides none.
                    for (int i = 0; i < 3; i++)
                        hornerSpr[i].SetActive(true);

                    for (int i = 2; i >= m.starNum; i--)
                        hornerSpr[i].SetActive(false);

                    // SendGift is added only when base.Init left the menu nonzero, so a row
                    // without a menu stays without one.
                    if (MenuButtons != 0)
                    {
                        MenuButtons |= ChatPopupUI.Buttons.SendGift;
                    }

                    break;
                }
        }

        // Height is read after the text is set; relativeSize.y is scaled by kFontSize, so a value
        // of 2 gives 170 plus twice kFontSize.
        if (string.IsNullOrEmpty(m_Message.text))
        {
            Height = CBaseHeight;
        }
        else
        {
            Height = CBaseHeight + m_Message.relativeSize.y * kFontSize;
        }
    }


    /// <summary>
    /// True only when the stored version equals the client's Config.Version as converted by
    /// ToIntVersion.
    /// </summary>
    bool IsReplayCompatible
    {
        get
        {
            return curVersion == ValvaTix.Replay.Record.ToIntVersion(Config.Version);
        }
    }

    /// <summary>
    /// A matching version goes straight to the replay; otherwise a dialog shows the cannot-replay
    /// tip and passes the user's choice to GoReplayHandle.
    /// </summary>
    void OnReplayClick()
    {
        if (IsReplayCompatible)
        {
            GoReplayHandle(true);
        }
        else
        {
            EFGlobal.instance.dialogUI.InitComplex(GoReplayHandle, COCLocalization.L.MSG_CannotReplayTips);
        }
    }

    /// <summary>
    /// Only a true result starts the fade, and CloudFadeInEnd is set as the fade-end callback so
    /// the replay waits for the animation.
    /// </summary>
    void GoReplayHandle(bool ret)
    {
        if (ret)
        {
            CloudFadeUI.instance.FadeIn();
            CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd;
        }
    }


    /// <summary>
    /// Writes the stored NPC flag, battle id and target name into the shared XCPlayerManager state,
    /// so all three are set before BuildToReplay is called.
    /// </summary>
    void CloudFadeInEnd()
    {
        // Set battle type
        XCPlayerManager.instance.battleData.IsNPC = mIsNpc;

        // Set battle id 
        XCPlayerManager.instance.battleData.BattleID = mBattleId;

        // 设置对手昵称
        XCPlayerManager.instance.Opponent.SetNickName(lbNameTarget.text);

        BrareVioManager.instance.BuildToReplay();
    }
}

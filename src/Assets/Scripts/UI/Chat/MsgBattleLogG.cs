/*
 * Fills a world-chat battle report row from an SCBattleLogWorld message and lets the player replay
 * that battle. The row shows both the sender's union and the target's union. Init stores the
 * battle id, version and NPC flag, then fills the labels, stars and popup buttons. It sets Height
 * from the message text. A replay click compares the stored version with the client's and may ask
 * for confirmation before it fades in a cloud screen. Once the fade ends, the stored data is
 * written into the shared player manager and the replay is built.
 */
using EZProtocol;
using UnityEngine;

public class MsgBattleLogG : MsgBase
{
    /// <summary>
    /// Row height with no message text; Init adds the measured message height on top.
    /// </summary>
    protected const float CBaseHeight = 82f + 88f;

    public UILabelEx lblUnionName;      // 自己公会
    public UISprite sprUnionIcon;      // 自己公会图标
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

        switch (mt)
        {
            case XCChatManager.MsgType.BattleLogG:
                {
                    // A hard cast: a message of another type under BattleLogG throws
                    // InvalidCastException.
                    var m = (SCBattleLogWorld)gm;
                    mBattleId = m.battleId;
                    curVersion = m.version;
                    m_Message.text = m.chatMessage;
                    lbNameTarget.text = m.targetName;
                    mIsNpc = m.isNpc;
                    // The server name comes from bits 8 to 15 of a_type; for a_type 0x0305 the
                    // shift and mask give 3.
                    m_ExtraInfo.text = EFUtility.GetServerName((m.a_type >> 8) & 0xff);

                    // Each union block is hidden and its name cleared when its id is empty, so no
                    // earlier values stay shown; a present union shows the "ES" plus logo sprite.
                    if (string.IsNullOrEmpty(m.unionID))
                    {
                        sprUnionIcon.gameObject.SetActive(false);
                        lblUnionName.text = string.Empty;
                    }
                    else
                    {
                        sprUnionIcon.gameObject.SetActive(true);
                        sprUnionIcon.spriteName = "ES" + m.unionLogo;
                        lblUnionName.text = m.unionName;
                    }

                    if (string.IsNullOrEmpty(m.targetUnionID))
                    {
                        sprUnionIconTarget.gameObject.SetActive(false);
                        lblUnionNameTarget.text = string.Empty;
                    }
                    else
                    {
                        sprUnionIconTarget.gameObject.SetActive(true);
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
                    if (m.battleType == 0)
                    {
                        lblBattleType.text = COCLocalization.L.MSG_Defence;
                    }
                    else
                    {
                        lblBattleType.text = COCLocalization.L.MSG_Attack;
                    }

                    // All three stars are shown, then hidden from index 2 down to starNum; for
                    // starNum 2 only index 2 is hidden, and 3 or more hides none.
                    for (int i = 0; i < 3; i++)
                        hornerSpr[i].SetActive(true);

                    for (int i = 2; i >= m.starNum; i--)
                        hornerSpr[i].SetActive(false);


                    // When base.Init left the menu enabled, a sender with no f_union_id gets
                    // Invite, and one with a union gets View instead.
                    if (MenuButtons != 0)
                    {
                        if ( string.IsNullOrEmpty(m.f_union_id))
                        {
                            MenuButtons |= ChatPopupUI.Buttons.Invite;
                        }
                        else
                        {
                            MenuButtons |= ChatPopupUI.Buttons.View;
                        }
                    }

                    break;
                }
        }

        // Height is read after the text is set, so it grows with the measured lines scaled by
        // kFontSize.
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
    /// A matching version replays at once; otherwise a dialog shows the cannot-replay tip and
    /// passes the user's choice to GoReplayHandle.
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
    /// Only a true result starts the fade; CloudFadeInEnd is set as the fade-end callback, so the
    /// replay waits for the animation.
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
    /// Sets the NPC flag, battle id and opponent nickname in the shared XCPlayerManager state, so
    /// all three are in place before BuildToReplay is called.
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

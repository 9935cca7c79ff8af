/*
 * Shows a private chat row that shares a battle result from a PrivateChatTryBattleMessage and lets
 * the player replay it. Init adds the popup buttons, lights the stars and shows the result and
 * sender. It stores the version and battle id and fixes Height at 130. A replay click checks the
 * version and may ask for confirmation. It then fades in a cloud screen and builds the replay from
 * the stored battle id once the fade ends.
 */
using UnityEngine;
using COCLocalization;
using EZProtocol;

public class MsgPrivateTryBattle : MsgBase
{
	public Transform m_Body;
    public GameObject[] hornerSpr;
    public UILabelEx lblResult;

	UISprite[] _bodySprs;
    private int version;
    private string battleID;
    bool _isLeft = true;

    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);
        // A hard cast: a message of another type throws InvalidCastException.
        var m = (PrivateChatTryBattleMessage)gm;

        if (MenuButtons != 0)
        {
            MenuButtons |= ChatPopupUI.Buttons.Private | ChatPopupUI.Buttons.SendGift;
            if (string.IsNullOrEmpty(m.f_union_id))
                MenuButtons |= ChatPopupUI.Buttons.Invite;
            else
                MenuButtons |= ChatPopupUI.Buttons.View;
        }

        // Set battle horner
        for (int i = 0; i < 3; i++)
            hornerSpr[i].SetActive(true);
        // Stars are hidden from index 2 down to starNumber; for starNumber 2 only index 2 is
        // hidden.
        for (int i = 2; i >= m.starNumber; i--)
            hornerSpr[i].SetActive(false);

        // Set battle times
        lblResult.text = m.battleResulte + "%";

        m_PlayerName.text = string.Format(L.MSG_TryBattle, m.c1_player_name);
        // The version used for the replay check is read from z_player_exp.
        version = m.z_player_exp;
        battleID = m.battleID;

        Height = 130.0f;
    }

    bool IsReplayCompatible
    {
        get
        {
            // True only when the stored version equals the client's Config.Version as converted by
            // ToIntVersion.
            return version == ValvaTix.Replay.Record.ToIntVersion(Config.Version);
        }
    }

    void OnReplayClick()
    {
        if (IsReplayCompatible)
        {
            GoReplayHandle(true);
        }
        else
        {
            // On a version mismatch, the dialog passes the user's choice to GoReplayHandle, and
            // only true goes on.
            EFGlobal.instance.dialogUI.InitComplex(GoReplayHandle, L.MSG_CannotReplayTips);
        }
    }

    void GoReplayHandle(bool ret)
    {
        if (ret)
        {
            CloudFadeUI.instance.FadeIn();
            // CloudFadeInEnd runs as the fade-end callback, so the replay waits for the animation.
            CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd;
        }
    }


    /// <summary>
    /// This replay is never marked as NPC, and the opponent nickname is set to the local player's
    /// own nickname before BuildToReplay.
    /// </summary>
    void CloudFadeInEnd()
    {
        // Set battle type
        XCPlayerManager.instance.battleData.IsNPC = false;

        // Set battle id 
        XCPlayerManager.instance.battleData.BattleID = battleID;

        // 设置对手昵称
        XCPlayerManager.instance.Opponent.SetNickName(XCPlayerManager.instance.Player.GetNickName());

        BrareVioManager.instance.BuildToReplay();
    }
}

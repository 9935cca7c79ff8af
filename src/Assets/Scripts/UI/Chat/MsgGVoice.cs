/*
 * Extends the global chat row with an audio player. Init lets MsgGlobal fill the row, then gives
 * the message to the player. Clicks on the play area go to the player instead of the row.
 */
using UnityEngine;
using EZProtocol;

/// <summary>
/// The class to handle the global voice messages.
/// </summary>
public class MsgGVoice : MsgGlobal
{
    public UIAudioPlayer m_AudioPlayer;

    public override void Init(GeneralMessage gm, XCChatManager.MsgType mt)
    {
        base.Init(gm, mt);
        // A hard cast: a message that is not a GlobalChatMessage throws InvalidCastException.
        m_AudioPlayer.SetMessageData((GlobalChatMessage)gm);
    }

    protected override void ClickEvent()
    {
        // The last UI hit point is turned into this row's local space. A hit inside x -110 to 110
        // and y -97 to -58 goes to the audio player, and any other click gets the normal row
        // click.
        Vector3 p = ThisTransform.InverseTransformPoint(UICamera.lastHit.point);
        if (p.x >= -110 && p.x <= 110 && p.y >= -97 && p.y <= -58)
            m_AudioPlayer.OnClick();
        else
            base.ClickEvent();
    }
}

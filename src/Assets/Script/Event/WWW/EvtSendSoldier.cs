/*
 * Sends selected soldiers to the player who posted an army request, tagged with that message's id.
 * After the base response runs, the callback receives the reply's ret value cast to bool. The
 * callback must be non-null, and ret must be present as a boolean, or the invoke throws.
 */
using System;
using UnityEngine;

public class EvtSendSoldier : CommonWWWEvent
{
	public EvtSendSoldier(MsgSendSoldier mss, SendSelectSoldier card, Action<bool> callback)
		: base("union.sendSoldier")
	{
		var msg = (EZProtocol.ArmyMessage)mss.Message;

		AddData("receive_id", msg.c0_player_id);
		AddData("message_id", msg.d_message_id);
		AddData("soldier_data", card.SendData);

		Mss = mss;
		Card = card;
        _callback = callback;
	}

    private Action<bool> _callback;

	public MsgSendSoldier Mss { get; private set; }

	public SendSelectSoldier Card { get; private set; }

	protected override void response(int code)
	{
		base.response(code);
        _callback.Invoke((bool)RecvData["ret"]);
	}
}

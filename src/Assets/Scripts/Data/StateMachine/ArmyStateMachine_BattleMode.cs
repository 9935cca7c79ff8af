/*
 * Routes battle messages for an Army through a chain of states. STATE_Instance on MSG_Initialize
 * requests Seek. MSG_ChangeState then moves Seek to Move and Move to Attack. Every transition is a
 * MessageRouter set-state message sent from and to the army's own uID, so Process never switches
 * state itself. The work of each state is handed to the Army component.
 */
using UnityEngine;

public class ArmyStateMachine_BattleMode : EFStateMachine 
{
	/// <summary>
	/// Fetched in Awake from the same GameObject; if there is no Army there, any branch that reads
	/// it throws NullReferenceException.
	/// </summary>
	protected Army mArmy;
	
	protected	void Awake()
	{
		mArmy = GetComponent<Army>();
	}
	
	/// <summary>
	/// Returns true only for the state and message pairs listed below; every other pair, including
	/// all messages in unlisted states, falls through to false.
	/// </summary>
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mArmy.uID, mArmy.uID, 0f);
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_Attack)
			{
				mArmy.StateAttacked(msg as AttackMsg);
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ShockBack)
			{
				mArmy.StateShockBack(msg as ShockBackMsg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Seek)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateSeek();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Move, mArmy.uID, mArmy.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Move)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateEnterMove();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mArmy.StateMove();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, mArmy.uID, mArmy.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Attack)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateAttack();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				// Update during Attack is reported handled but does no work.
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateIdle();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				// Idle's ChangeState leads to Destroy, not back to Seek.
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Destroy, mArmy.uID, mArmy.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Destroy)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateDestory(msg.sender);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Ice)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateIce(msg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_HitFly)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mArmy.StateHitFly(msg);
				return true;
			}
		}

		return false;
	}
}

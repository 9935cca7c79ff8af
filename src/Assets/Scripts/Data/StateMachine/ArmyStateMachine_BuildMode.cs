/*
 * Drives an Army outside battle around a loop. STATE_Instance requests Seek, and each
 * MSG_ChangeState moves Seek to Move, Move to Idle and Idle back to Seek. Each transition is a
 * MessageRouter set-state message to the army's own uID. Apart from Update in Move, only
 * MSG_Initialize and MSG_ChangeState are handled, and everything else returns false.
 */
using UnityEngine;

public class ArmyStateMachine_BuildMode : EFStateMachine 
{
	protected Army mArmy;
	
	protected	void Awake()
	{
		mArmy = GetComponent<Army>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mArmy.uID, mArmy.uID, 0f);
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
				// Entering Move does no work; movement runs only through StateMove on each Update.
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mArmy.StateMove();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mArmy.uID, mArmy.uID, 0f);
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
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mArmy.uID, mArmy.uID, 0f);
				return true;
			}
		}

		return false;
	}
}

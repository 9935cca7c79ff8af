/*
 * Drives an NPC around a loop. STATE_Instance on MSG_Initialize requests Seek. MSG_ChangeState
 * then moves Seek to Move, Move to Idle and Idle back to Seek, each through a MessageRouter
 * set-state message to the NPC's own uID. Movement happens only on Update in Move.
 */
using UnityEngine;

public class NPCStateMachine : EFStateMachine 
{
	protected	NPC mNPC;
	
	protected	void Awake()
	{
		mNPC = GetComponent<NPC>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mNPC.uID, mNPC.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Seek)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mNPC.StateSeek();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Move, mNPC.uID, mNPC.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Move)
		{
			// Entering Move is acknowledged with no work.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mNPC.StateMove();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mNPC.uID, mNPC.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			// Entering Idle calls StateWork, not a StateIdle method.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
                mNPC.StateWork ();
                return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mNPC.uID, mNPC.uID, 0f);
				return true;
			}
		}
		
		return false;
	}
}

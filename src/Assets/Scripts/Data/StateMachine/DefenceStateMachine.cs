/*
 * Drives a Defence through Seek, Attack, Upgrade and Idle. In Seek, MSG_ChangeState requests
 * Attack. Upgrade's MSG_ChangeState requests Idle, and Idle's requests Seek. Each transition is a
 * MessageRouter set-state message to the defence's own uID. Destroy and Failure share one entry
 * handler that passes the sender to StateDestory.
 */
using UnityEngine;

public class DefenceStateMachine : EFStateMachine 
{
	protected Defence mDefence;
	
	protected	void Awake()
	{
		mDefence = GetComponent<Defence>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			// STATE_Instance answers only MSG_Attack; its MSG_Initialize returns false, so nothing
			// here starts Seek.
			if (msg.messageID == EFMessageID.MSG_Attack)
			{
				mDefence.StateAttacked(msg as AttackMsg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Seek)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mDefence.StateSeek();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				// StateSeek is called again on every Update, not just on entry, so the search
				// repeats until a ChangeState arrives.
				mDefence.StateSeek();
				return true;	
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, mDefence.uID, mDefence.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Attack)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mDefence.StateAttack();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Upgrade)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mDefence.StateUpgrade();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mDefence.uID, mDefence.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mDefence.StateIdle();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mDefence.uID, mDefence.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Ice)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mDefence.StateIce(msg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Destroy
		      || stateID == EFStateID.STATE_Failure)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mDefence.StateDestory(msg.sender);
				return true;
			}
		}
		
		return false;
	}
}

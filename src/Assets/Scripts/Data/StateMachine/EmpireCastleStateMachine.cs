/*
 * Drives an EmpireCastle through Seek, Attack, Upgrade and Idle. Seek calls StateSeek on entry and
 * on each Update, and its MSG_ChangeState requests Attack. Each transition is a MessageRouter
 * set-state message to the castle's own uID. Upgrade also keeps calling StateSeek on Update, and
 * its ChangeState goes straight to Attack. What happens on entering Idle depends on the castle's
 * sendArmy flag.
 */
using UnityEngine;

public class EmpireCastleStateMachine : EFStateMachine
{
	protected	EmpireCastle mEmpireCastle;
	
	protected	void Awake()
	{
		mEmpireCastle = GetComponent<EmpireCastle>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		// STATE_Instance answers only MSG_Attack; its MSG_Initialize is left unhandled and returns
		// false.
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Attack)
			{
				mEmpireCastle.StateAttacked(msg as AttackMsg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Seek)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mEmpireCastle.StateSeek();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mEmpireCastle.StateSeek();
				return true;	
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, mEmpireCastle.uID, mEmpireCastle.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Attack)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mEmpireCastle.StateAttack();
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
				mEmpireCastle.StateUpgrade();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mEmpireCastle.StateSeek();
				return true;	
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, mEmpireCastle.uID, mEmpireCastle.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			// Both branches report the entry handled. When sendArmy is false, StateIdle is skipped
			// and a Seek request is sent instead. Idle has no ChangeState branch, so ChangeState
			// here returns false.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				if (!mEmpireCastle.sendArmy)
				{
					//AI模式帝国城堡， active的state应为Seek，而不是Idle
					MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mEmpireCastle.uID, mEmpireCastle.uID, 0f);
				}
				else
				{
					mEmpireCastle.StateIdle();
				}
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Destroy)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mEmpireCastle.StateDestory(msg.sender);
				return true;
			}
		}
		
		return false;
	}
}

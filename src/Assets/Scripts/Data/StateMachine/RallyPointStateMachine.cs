/*
 * Drives a RallyPoint through Seek, Attack, Upgrade and Idle. Seek calls StateSeek on entry and on
 * each Update, and its MSG_ChangeState requests Attack. Upgrade's ChangeState requests Idle, and
 * Idle's requests Seek, all through MessageRouter set-state messages to the rally point's own uID.
 * STATE_Instance answers only MSG_Attack.
 */
using UnityEngine;

public class RallyPointStateMachine : EFStateMachine 
{
	protected	RallyPoint mRallyPoint;
	
	protected	void Awake()
	{
		mRallyPoint = GetComponent<RallyPoint>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Attack)
			{
				mRallyPoint.StateAttacked(msg as AttackMsg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Seek)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mRallyPoint.StateSeek();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mRallyPoint.StateSeek();
				return true;	
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, mRallyPoint.uID, mRallyPoint.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Attack)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mRallyPoint.StateAttack();
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Upgrade)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mRallyPoint.StateUpgrade();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mRallyPoint.uID, mRallyPoint.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mRallyPoint.StateIdle();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mRallyPoint.uID, mRallyPoint.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Destroy)
		{
			// On entry, Destroy passes the message sender to StateDestory.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mRallyPoint.StateDestory(msg.sender);
				return true;
			}
		}
		
		return false;
	}
}

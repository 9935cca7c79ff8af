/*
 * Moves an EFBuilding between Idle and Upgrade. STATE_Instance on MSG_Initialize requests Idle,
 * Idle's MSG_ChangeState requests Upgrade, and Upgrade's requests Idle again. Each request is a
 * MessageRouter set-state message to the building's own uID. Attack messages are taken under
 * STATE_Instance and passed to StateAttacked.
 */
using UnityEngine;

public class BuildingStateMachine : EFStateMachine 
{
	protected EFBuilding mBuilding;
	
	protected	void Awake()
	{
		mBuilding = GetComponent<EFBuilding>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mBuilding.uID, mBuilding.uID, 0f);
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_Attack)
			{
				mBuilding.StateAttacked(msg as AttackMsg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mBuilding.StateIdle();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Upgrade, mBuilding.uID, mBuilding.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Upgrade)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mBuilding.StateUpgrade();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mBuilding.uID, mBuilding.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Destroy)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mBuilding.StateDestory(msg.sender);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Failure)
		{
			// Failure runs the same StateDestory call with the sender as Destroy does, but unlike
			// Destroy it also answers ChangeState by requesting Idle.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mBuilding.StateDestory(msg.sender);
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, mBuilding.uID, mBuilding.uID, 0f);
				return true;
			}
		}

		return false;
	}
}

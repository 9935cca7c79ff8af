/*
 * Keeps a ResourceCollector cycling around production. STATE_Instance on MSG_Initialize requests
 * Produce, and Produce's MSG_ChangeState requests Upgrade. Upgrade and Idle both return to Produce
 * on ChangeState. Each step is a MessageRouter set-state message to the collector's own uID.
 * Attack is handled under STATE_Instance, and no branch here requests Idle or Destroy.
 */
using UnityEngine;

public class ResourceStateMachine : EFStateMachine 
{
	protected ResourceCollector mResource;
	
	protected	void Awake()
	{
		mResource = GetComponent<ResourceCollector>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Produce, mResource.uID, mResource.uID, 0f);
				return true;
			}
            else if (msg.messageID == EFMessageID.MSG_Attack)
            {
                mResource.StateAttacked(msg as AttackMsg);
                return true;
            }
		}
		
		else if (stateID == EFStateID.STATE_Idle)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mResource.StateIdle();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Produce, mResource.uID, mResource.uID, 0f);
				return true;
			}
		}
		
		else if (stateID == EFStateID.STATE_Upgrade)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mResource.StateUpgrade();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Produce, mResource.uID, mResource.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Produce)
		{
			// Entering Produce calls StateProduce once; each later Update calls StateProducing.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mResource.StateProduce();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mResource.StateProducing();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Upgrade, mResource.uID, mResource.uID, 0f);
				return true;
			}
		}
		
		else if (stateID == EFStateID.STATE_Destroy)
		{
			// Destroy reacts only to its entry message, passing the sender to StateDestory.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mResource.StateDestory(msg.sender);
				return true;
			}
		}
		
		return false;
	}
}

/*
 * Drives a Hero through the same chain as a battle Army. STATE_Instance on MSG_Initialize requests
 * Seek, and MSG_ChangeState moves Seek to Move, Move to Attack and Idle to Destroy. Each step is a
 * MessageRouter set-state message to the hero's own uID. Attack and ShockBack messages are handled
 * under STATE_Instance. Skill, Ice, HitFly and Destroy act only on entry, passing the message or
 * its sender on to the Hero.
 */
using UnityEngine;

public class HeroStateMachine : EFStateMachine 
{
	protected Hero mHero;
	
	protected	void Awake()
	{
		mHero = GetComponent<Hero>();
	}
	
	public	override bool Process(EFStateID stateID, EFMessage msg)
	{
		if (stateID == EFStateID.STATE_Instance)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mHero.uID, mHero.uID, 0f);
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_Attack)
			{
				mHero.StateAttacked(msg as AttackMsg);
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ShockBack)
			{
				mHero.StateShockBack(msg as ShockBackMsg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Seek)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateSeek();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Move, mHero.uID, mHero.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Move)
		{
			// Entering Move calls StateEnterMove once; each later Update calls StateMove.
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateEnterMove();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				mHero.StateMove();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Attack, mHero.uID, mHero.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Attack)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateAttack();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_RESERVED_Update)
			{
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Idle)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateIdle();
				return true;
			}
			else if (msg.messageID == EFMessageID.MSG_ChangeState)
			{
				MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Destroy, mHero.uID, mHero.uID, 0f);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Skill)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateSkill();
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Destroy)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateDestory(msg.sender);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_Ice)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateIce(msg);
				return true;
			}
		}
		else if (stateID == EFStateID.STATE_HitFly)
		{
			if (msg.messageID == EFMessageID.MSG_Initialize)
			{
				mHero.StateHitFly(msg);
				return true;
			}
		}

		return false;
	}
}

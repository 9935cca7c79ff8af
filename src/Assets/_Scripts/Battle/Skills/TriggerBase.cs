/*
 * Base trigger bound to one skill through Init; subclasses call Trigger, which hands off to that
 * skill's ConfirmTrigger.
 */
using UnityEngine;

/// <summary>
/// 触发器，用于满足特定的需求时进行触发。
/// </summary>
public abstract class TriggerBase : MonoBehaviour
{
	protected EFSkill mSkill;

	public void Init(EFSkill skill)
	{
		mSkill = skill;
	}

	/// <summary>
	/// 当技能被触发的时候，有些触发器会需要重置后才可触发。
	/// </summary>
	public virtual void Reset()
	{
		
	}

	public virtual void UpdateLogic()
	{
		
	}

	protected void Trigger()
	{
		mSkill.ConfirmTrigger();
	}
}

/*
 * Drives a tower's repeating attack cycle on top of ObjectAnim. SetAttack swaps idle effects for
 * attack effects and starts the cycle. UpdateLogic then advances a timer through two phases: once
 * AttackTriggerTime passes, it fires attackActionDelegate and replays the attack effects. Once
 * AttackCoolDownTime passes, it fires attackCompleteDelegate and restarts. SetIdle, SetDestory and
 * SetInUpdate hide and stop the attack effects and end the cycle.
 */
using UnityEngine;

public class TowerAnim : ObjectAnim
{
	public delegate void AttackActionDelegate();
	public delegate void AttackCompleteDelegate();
	public AttackActionDelegate attackActionDelegate;
	public AttackCompleteDelegate attackCompleteDelegate;
	
	public tk2dBaseSprite[] AttackEffect;
	float mAttackCoolDown;
	
	/// <summary>
	/// Gates UpdateLogic and makes a repeated SetAttack do nothing; SetIdle, SetDestory and
	/// SetInUpdate clear it.
	/// </summary>
	bool inAttack = false;
	public bool ignoreCDAtFirstTime = false;
	
	enum ActionState {
		Pre,
		Post
	}
	ActionState mActionState = ActionState.Pre;
	
	/// <summary>
	/// Seconds since the current cycle began; it is not reset on the switch from Pre to Post.
	/// </summary>
	float mTimer;
	
	public float AttackTriggerTime {
		get;
		set;
	}
	
	public float AttackCoolDownTime {
		get { return mAttackCoolDown; }
		set { mAttackCoolDown = value; }
	}
	
	public override void UpdateLogic ()
	{
		if (inAttack) {
			mTimer += Time.deltaTime;
			switch (mActionState) {
			case ActionState.Pre:
				if (mTimer > AttackTriggerTime) {
					if (attackActionDelegate != null) {
						attackActionDelegate();
					}
					for (int i = 0; i < AttackEffect.Length; ++i) 
					{
						(AttackEffect[i] as tk2dAnimatedSprite).Play();
					}
					mActionState = ActionState.Post;
				}
				break;
			case ActionState.Post:
				// The same timer is still running from the cycle start, so this phase ends
				// AttackCoolDownTime after the cycle began, not after the trigger.
				if (mTimer > AttackCoolDownTime) {
					if (attackCompleteDelegate != null) {
						attackCompleteDelegate();
					}
					mActionState = ActionState.Pre;
					mTimer = 0;
				}
				break;
			default:
				break;
			}
		}
	}
	
	public virtual void SetAttack()
	{
		if (inAttack) {
			return;
		}
		inAttack = true;
		
		for (int i = 0; i < IdleEffectList.Length; ++i)
			IdleEffectList[i].gameObject.SetActive(false);	
		// Each clip's fps is set so its frames span one cooldown, played once: 10 frames with
		// AttackCoolDownTime 2 gives 1 / (2 / 10) = 5 fps.
		for(int i = 0; i < AttackEffect.Length; ++i) {
			AttackEffect[i].gameObject.SetActive(true);
			(AttackEffect[i] as tk2dAnimatedSprite).CurrentClip.fps = 1 / (AttackCoolDownTime / (AttackEffect[i] as tk2dAnimatedSprite).CurrentClip.frames.Length);
			(AttackEffect[i] as tk2dAnimatedSprite).CurrentClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
			(AttackEffect[i] as tk2dAnimatedSprite).Play();
		}
	}
	
	void PlayAttackAnim()
	{
		for (int i = 0; i < AttackEffect.Length; ++i) 
		{
			(AttackEffect[i] as tk2dAnimatedSprite).Play();
		}
	}
	
	public override void SetIdle()
	{
		for(int i = 0; i < AttackEffect.Length; ++i) {
			AttackEffect[i].gameObject.SetActive(false);
			(AttackEffect[i] as tk2dAnimatedSprite).Stop();
		}
		base.SetIdle();
		this.inAttack = false;
		mTimer = 0;
		// Resetting phase and timer makes the next SetAttack begin a fresh cycle in Pre.
		mActionState = ActionState.Pre;
	}
	
	public override void SetDestory()
	{
		for(int i = 0; i < AttackEffect.Length; ++i) {
			AttackEffect[i].gameObject.SetActive(false);
			(AttackEffect[i] as tk2dAnimatedSprite).Stop();
		}
		base.SetDestory();
		// Unlike SetIdle, this leaves mTimer and mActionState as they were.
		this.inAttack = false;
	}
	
	public override void SetInUpdate()
	{
		for(int i = 0; i < AttackEffect.Length; ++i) {
			AttackEffect[i].gameObject.SetActive(false);
			(AttackEffect[i] as tk2dAnimatedSprite).Stop();
		}
		base.SetInUpdate();
		this.inAttack = false;
	}
}

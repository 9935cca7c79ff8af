/*
 * Drives a 3D model through an Animator integer parameter named ActionType. It also turns the
 * object around y to face the given direction. Entering an attack restarts the base attack timer.
 * Each completed attack cycle alternates the parameter between 6 and 2 by the parity of
 * attackCount. During attacks and special attacks, a weapon trail is stepped every update when one
 * is assigned.
 */
using UnityEngine;
using NDUtility;

public class AnimControl3D : AnimControl
{
	int attackCount = 0;
	Animator animControl;
	public WeaponTrail weaponTrail = null;
	protected string mWeaponItemSprite;

	protected override void Awake()
	{
		animControl = GetComponentInChildren<Animator>();
		if (weaponTrail != null)
			weaponTrail.ClearTrail();
		base.Awake();
	}

	public override void UpdateLogic()
	{
		base.UpdateLogic();

		if (ActType == AnimationType.Attack || ActType == AnimationType.SAttack)
		{
			if (weaponTrail != null)
			{
				weaponTrail.Itterate(Time.time);
				weaponTrail.UpdateTrail(Time.time, Time.deltaTime);
			}
		}
	}

	public override void ActionChange(AnimationType actType, bool needReset = false)
	{
		// needReset is ignored here, so calling again with the current type changes nothing.
		if (actType != ActType)
		{
			ActType = actType;
			SetAction3D(actType);
		}
	}

	public override void DirectChange(Vector3 dir)
	{
		_forward = dir;
		float angle = Vector3.Angle(new Vector3(0, 0, 1), new Vector3(_forward.x, 0, _forward.z));
		if (_forward.x < 0)
			angle = 360.0f - angle;
		// Applies the same 0 to 360 angle as the 2D controllers, as a yaw.
		gameObject.transform.localEulerAngles = new Vector3(0, angle, 0);
	}

	private void SetAction3D(AnimationType actType)
	{
		switch (actType)
		{
			case AnimationType.Attack:
				if (weaponTrail != null)
				{
					weaponTrail.SetTime(0.5f, 0.3f, 1f);
				}

				// Entering an attack restarts the cycle at the delay phase.
				mTimer = 0f;
				mActionState = ActionState.Pre;
				break;
			case AnimationType.SAttack:
				if (weaponTrail != null)
				{
					weaponTrail.SetTime(0.5f, 0.3f, 1f );
				}

				mTimer = 0f;
				mActionState = ActionState.Pre;
				break;
			case AnimationType.LevelUp:
			case AnimationType.ChangeCloth:
			case AnimationType.ChangeHead:
			case AnimationType.ChangeWeapon:
				// Idle is written first; SetActionType at the end then writes the type itself.
				SetActionType(AnimationType.Idle);
				break;
			default:
				break;
		}

		SetActionType(actType);
		// For Attack, this replaces the written type with 6 or 2; other types keep their own
		// value.
		RandomAttackAction();
	}


	private void SetActionType(AnimationType type)
	{
		animControl.SetInteger("ActionType", (int)type);
	}

	public void SetWeapon( string itemSprite)
	{
		mWeaponItemSprite = itemSprite;
	}

	public void AttackWeaponEffect()
	{
		XCEffectManager.instance.WeaponHitSPEffect( transform.position, mWeaponItemSprite );
	}

	void AttackAnimComplete()
	{
		if (weaponTrail != null)
		{
			weaponTrail.ClearTrail();
		}
	}

	protected override void AttackComplete()
	{
		// The count rises before choosing, so the first completion gives odd 1 (value 2) and the
		// next gives 6.
		attackCount++;
		RandomAttackAction();
	}

	void RandomAttackAction()
	{
		if (ActType == AnimationType.Attack)
		{
			if (attackCount % 2 == 0)
			{
				animControl.SetInteger("ActionType", 6);
			}
			else
			{
				animControl.SetInteger("ActionType", 2);
			}
		}
	}

	protected override void SAttackComplete()
	{
		// Restores the parameter to the current action type after a special attack cycle.
		animControl.SetInteger("ActionType", (int)ActType);
	}

	void SingleActComplete()
	{
		animControl.SetInteger("ActionType", 0);
	}

	public override float SetSpeedScale(float scale, AttackComponent atkc)
	{
		// Scales the Animator speed with the same factor used for the timings.
		animControl.speed = scale;
		return base.SetSpeedScale(scale, atkc);
	}
}

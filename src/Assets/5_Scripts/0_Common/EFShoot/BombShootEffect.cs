/*
 * Bomb shot: Shoot starts the first bomb effect 2.4 units above the owner and a 0.2 s delay. When
 * that delay ends or the target is lost, UpdateLogic plays the second effect at the target (or
 * here) and calls Hit once.
 */
using UnityEngine;

public class BombShootEffect : EFShootEffectBase
{
	private float mDuration;

	public override void Shoot(EFObject owner, bool isCrt = false)
	{
		base.Shoot(owner,false);

		Vector3 startPos =  owner.transform.position;
		startPos.y += 2.4f;

		XCEffectManager.instance.EffectBombStep1(startPos);

		mDuration = 0.2f;
	}

	public override void UpdateLogic()
	{
		if (mTarget == null || mDuration <= 0)
		{
			if (!mHitted)
			{
				Vector3 endPos = mTarget != null ? mTarget.transform.position : transform.position;
				XCEffectManager.instance.EffectBombStep2(endPos);
				Hit (endPos);
			}
			return;
		}

		mDuration -= Time.deltaTime;
	}
}

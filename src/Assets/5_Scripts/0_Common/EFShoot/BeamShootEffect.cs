/*
 * Draws a timed beam from this object to the owner's target. Shoot sets up the timer, an optional
 * pooled muzzle effect and a collapsed line. UpdateLogic redraws the beam each frame until the
 * timer ends or the target is gone, and then calls Hit once.
 */
using UnityEngine;

public class BeamShootEffect : EFShootEffectBase
{
	public LineRenderer lineRenderer;
	public float beamLength = Mathf.Infinity;
	public float duration = 0.7f;
	private Transform sEffectT;
	private float mDuration;

	public override void Shoot(EFObject owner, bool isCrt = false)
	{
		base.Shoot(owner,false);

		mDuration = duration;

		if(shootEffect != null)
		{
			GameObject g = ObjectPoolManager.Spawn(shootEffect,transform.position,Quaternion.identity);
			sEffectT = g.transform;
		}
		
		XCEffectManager.instance.HitEffect(mTarget.transform.position, EFObjectID.BID_JupiterStatue);
		
		if(lineRenderer != null)
		{
			lineRenderer.SetPosition(0,Vector3.zero);
			lineRenderer.SetPosition(1,Vector3.zero);
		}
	}

	public override void UpdateLogic()
	{
		if (mTarget == null || mDuration <= 0)
		{
			// mHitted stops Hit from running again on later frames.
			if (!mHitted)
				Hit(transform.position);
			return;
		}

		Vector3 mTargetPosition = transform.position;
		if(sEffectT != null)
		{
			sEffectT.position = mTargetPosition;
		}

		mDuration -= Time.deltaTime;
		if(lineRenderer!= null)
		{
			lineRenderer.SetPosition(0, mTargetPosition);
			Vector3 targetPos = mTarget.transform.position;
			float dist = Vector3.Distance(mTargetPosition, targetPos);
			// When the target is farther than beamLength, the end point is clipped along the
			// direction to the target. With the default Infinity, the beam always reaches the
			// target.
			if (beamLength >= dist)
			{
				lineRenderer.SetPosition(1,targetPos);
			}
			else
			{
				Ray ray = new Ray(mTargetPosition, targetPos - mTargetPosition);
				lineRenderer.SetPosition(1, ray.GetPoint(beamLength));
			}
		}
	}
}

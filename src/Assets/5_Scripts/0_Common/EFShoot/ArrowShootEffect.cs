/*
 * Moves a shot to its owner's target in one of four styles chosen by type, each run as a per-frame
 * coroutine while UpdateLogic stays empty. Projectile and bomb arcs ease their pitch toward a
 * direct aim as the remaining distance shrinks, fall bomb moves along its facing at a fixed speed,
 * and beam stretches a line for a fixed time. All routines use the transform cached in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ArrowShootEffect : EFShootEffectBase
{
	public _ShootEffectType type;
	public float beamLength = Mathf.Infinity;
	public float FallBombWeight = 0.1f;
	public float BombSpeed = 3;
	public float ProjectileSpeed = 10;
	public float maxShootRange = 10;
	public float maxShootAngle = 20;
	private Transform shootPoint;
	private Transform thisT;
	public float duration ;
	public bool continousDamage;
	public LineRenderer lineRenderer;
	public static readonly Quaternion sPlaneSelfRotation = Quaternion.Euler(0, 90, 90);
	void Awake() { thisT = transform; }

	public override void Shoot(EFObject owner, bool isCrt = false)
	{
		base.Shoot(owner,false);
		_Shoot();
	}

	public void _Shoot()
	{
		if (type == _ShootEffectType.Projectile)
			StartCoroutine(ProjectileRoutine());
		else if (type == _ShootEffectType.Bomb)
			StartCoroutine(BombRoutine());
		else if (type == _ShootEffectType.FallBomb)
			StartCoroutine(FallBombRoutine());
		else if(type == _ShootEffectType.Beam)
			StartCoroutine(BeamRoutine());
	}

	IEnumerator FallBombRoutine()
	{
		Vector3 startPos =  thisT.position;
		// Only the height comes from the attack position, and keeping the start x and z makes the
		// bomb face and fall straight up or down.
		Vector3 targetPos = new Vector3(startPos.x,mTarget.GetAttackPosition(mOwner,MapPos.Null).y,startPos.z);
		thisT.LookAt(targetPos);
		if(shootEffect != null)
		{
			ObjectPoolManager.Spawn(shootEffect,thisT.position,Quaternion.identity);
		}
	
		while (!mHitted)
		{
		
			Vector3 p = thisT.position;
			if(p.y < targetPos.y && !mHitted)
			{
				Hit (targetPos);
			}
			
			// Speed is the constant FallBombWeight, so the default 0.1 covers one unit in ten
			// seconds, and Hit fires once the bomb passes below the target height.
			float curSpeed =  FallBombWeight;
			thisT.Translate(Vector3.forward * curSpeed * Time.deltaTime);
			yield return null;
		}
	}
	
	IEnumerator BombRoutine()
	{
		// Griffin owners aim at the target's attack position, and all others aim at its transform
		// position.
		Vector3 targetPos = mOwner as Griffin  ? mTarget.GetAttackPosition(mOwner,MapPos.Null) : mTarget.transform.position;
		thisT.LookAt(mTarget.transform);
	
		Vector3 startPos =  thisT.position;
		float iniRotX = -80;
		if(shootEffect != null)
		{
			ObjectPoolManager.Spawn(shootEffect,thisT.position,Quaternion.identity);
		}
		
		// Speed scales with launch distance so near and far shots take similar time: BombSpeed 3
		// over 20 units gives 6 units per second.
		float scaledSpeed = BombSpeed * (Vector3.Distance(startPos,targetPos) / 10);

		while (!mHitted)
		{
			Vector3 p = thisT.position;
			p.y = targetPos.y;
			float currentDist = Vector3.Distance(p, targetPos);

		
			
			float realDist = Vector3.Distance(thisT.position, targetPos);

			if(realDist < 0.25 && !mHitted)
			{
				Hit (targetPos);
			}
			
			float totalDist = Vector3.Distance(startPos,targetPos);
			
			// Progress uses the flattened distance: 5 of 20 units left gives invR 0.75, so pitch
			// is three quarters of the way from -80 to the direct aim and speed is 7.35 for a
			// scaled speed of 6.
			float invR = 1-(currentDist/totalDist);
			
			Quaternion wantedRotation = Quaternion.LookRotation(targetPos - thisT.position);

			float rotX =Mathf.LerpAngle(iniRotX,wantedRotation.eulerAngles.x,invR);
			float curSpeed = Mathf.Lerp(scaledSpeed,  1.3f * scaledSpeed, invR);
		
			thisT.rotation = Quaternion.Euler(rotX,wantedRotation.eulerAngles.y,wantedRotation.eulerAngles.z);
			
			// Capping the step at the remaining distance stops the bomb from overshooting the 0.25
			// hit radius.
			thisT.Translate(Vector3.forward * Mathf.Min (curSpeed * Time.deltaTime,realDist));
			
			// Facing is overwritten only after moving, turning the sprite toward the camera, and
			// the next frame rebuilds the heading from wantedRotation.
			thisT.rotation = Quaternion.LookRotation(EFCamera.s_VectorBack, thisT.forward) * sPlaneSelfRotation;
			yield return null;
		}
	}
	
	IEnumerator ProjectileRoutine()
	{
		Vector3 targetPos = mOwner as Griffin  ? mTarget.GetAttackPosition(mOwner,MapPos.Null) : mTarget.transform.position;
		thisT.LookAt(mTarget.transform);

		// The launch is pitched up in proportion to distance, capped at maxShootRange: 5 units
		// with the defaults gives 10 degrees.
		float angle = Mathf.Min(1,Vector3.Distance(base.transform.position, targetPos) / maxShootRange) * maxShootAngle ;
		
		thisT.rotation = thisT.rotation * Quaternion.Euler(Mathf.Clamp(-angle,-42,42),0,0);

		Vector3 startPos =  thisT.position;
		float iniRotX = thisT.rotation.eulerAngles.x;
		if(shootEffect != null)
		{
			ObjectPoolManager.Spawn(shootEffect,thisT.position,Quaternion.identity);
		}
		

		while (!mHitted)
		{

			if(mTarget != null && mTarget.gameObject.activeSelf)
			{
			}
			

			float currentDist = Vector3.Distance(thisT.position, targetPos);
			
			if(currentDist < 0.25 && !mHitted)
			{
				Hit (targetPos);
			}
			
			float totalDist = Vector3.Distance(startPos,targetPos);
			
			float invR = 1-(currentDist/totalDist);
			
			Quaternion wantedRotation = Quaternion.LookRotation(targetPos - thisT.position);
			
			float rotX =Mathf.LerpAngle(iniRotX,wantedRotation.eulerAngles.x,invR);

			thisT.rotation = Quaternion.Euler(rotX,wantedRotation.eulerAngles.y,wantedRotation.eulerAngles.z);
			
			thisT.Translate(Vector3.forward * Mathf.Min (ProjectileSpeed * Time.deltaTime , currentDist));
			
			thisT.rotation = Quaternion.LookRotation(EFCamera.s_VectorBack, thisT.forward) * sPlaneSelfRotation;

			yield return null;
		}
	}
	
	IEnumerator BeamRoutine()
	{
		Vector3 targetPos = mOwner as Griffin  ? mTarget.GetAttackPosition(mOwner,MapPos.Null) : mTarget.transform.position;
		float tempDuration = 0.7f;
		Transform sEffectT = null;
		if(shootEffect != null)
		{
			GameObject g = ObjectPoolManager.Spawn(shootEffect,thisT.position,Quaternion.identity);
			sEffectT = g.transform;
		}
		XCEffectManager.instance.HitEffect(targetPos, EFObjectID.BID_JupiterStatue);
		while (tempDuration > 0)
		{
			if(shootPoint != null)
			{
				thisT.position = shootPoint.position;
			}
		
			if(sEffectT != null)
			{
				sEffectT.position = thisT.position;
			}
			
			tempDuration -= Time.deltaTime;
		
			if(lineRenderer != null)
			{
				lineRenderer.SetPosition(0,thisT.position);
				float dist = Vector3.Distance(thisT.position,targetPos);
				if(beamLength >= dist)
				{
					lineRenderer.SetPosition(1,targetPos);
				}
				else
				{
					Ray ray = new Ray(thisT.position,targetPos - thisT.position);
					lineRenderer.SetPosition(1,ray.GetPoint(beamLength));
				}
			}
			
			if(mTarget == null)
			{
					ObjectPoolManager.Unspawn(gameObject);
					break;
			}
			
			yield return null;
		}

		// Without continousDamage the target takes a single Hit once the 0.7 second beam ends.
		if(!continousDamage)
			Hit (targetPos);
	}


	public override void UpdateLogic()
	{

	}


}

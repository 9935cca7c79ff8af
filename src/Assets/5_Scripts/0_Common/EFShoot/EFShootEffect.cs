/*
 * Flies a shot along a ballistic arc. Shoot records the start and target positions, split into
 * ground-plane and height parts, and Start derives the launch vertical speed from them. Each
 * UpdateLogic step then advances horizontally at mSpeedH while height follows gravity since
 * launch.
 */
using UnityEngine;

public class EFShootEffect : EFShootEffectBase
{
	//falling
	public float m_Gravity = 5;	// (m/s的平方)
	public Vector2 mCurrHPos;
	public float mCurrVPos;
	public Vector2 mTargHPos;
	public float mTargVPos;
	public float mSpeedH;		// 水平初速度(m/s)
	private float mSpeedV;		// 垂直初速度(m/s)
	//上抛运动：
	//  vy = v0 - g * t

	private float mTime;
	private Transform mTransform;

	void Start()
	{
		mTime = Time.time;
		mTransform = transform; // I wanna cache reference like this
		float x = (mTargHPos - mCurrHPos).magnitude;
		float t = x / mSpeedH;
		float y = mTargVPos - mCurrVPos;
		// This solves y = v t - g t²/2 for v: 10 units at speed 5 takes 2 s, so with no height
		// change and gravity 5, v is 5.
		mSpeedV = y / t + 0.5f * m_Gravity * t;
	}

	public override void Shoot(EFObject owner, bool isCrt = false)
	{
		base.Shoot(owner,false);
		_Shoot(
			base.transform.position,
			owner.target.transform.position,
			Vector2.zero
			);
	}
	public void _Shoot(Vector3 vBegin, Vector3 vEnd, Vector2 vSpeed)
	{
		mCurrHPos = new Vector2(vBegin.x, vBegin.z);
		mTargHPos = new Vector2(vEnd.x, vEnd.z);
		mCurrVPos = vBegin.y;
		mTargVPos = vEnd.y;
		mTime = Time.time;
		mTransform = transform; // I wanna cache reference like this
	}

	public override void UpdateLogic()
	{
		if (mHitted)
			return ;

		Vector2 vSource = mTargHPos - mCurrHPos;
		float sqrDis = vSource.sqrMagnitude;
		// Arrival within 0.03 units horizontally counts as a hit.
		if (sqrDis <= 0.0009f)
		{
			Hit(owner.target.transform.position);
			
		}
		else
		{
			float dt = Time.deltaTime;
			mCurrHPos += mSpeedH * dt * vSource.normalized;
			mCurrVPos += (mSpeedV  - m_Gravity * (Time.time - mTime))* dt;
			mTransform.position = new Vector3(mCurrHPos.x, mCurrVPos, mCurrHPos.y);
			
		}
	}
}

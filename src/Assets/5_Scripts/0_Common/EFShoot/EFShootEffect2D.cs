/*
 * Lobbed projectile that flies along a parabola in camera space. Shoot converts the start and
 * target positions into the camera's local frame, sets the flight time from distance and
 * horizontal speed, and fits the curve. UpdateLogic moves along the curve by elapsed time and
 * calls Hit when the time runs out.
 */
using UnityEngine;
using System;


public class EFShootEffect2D : EFShootEffectBase
{
	public float m_HorizontalSpeed;
	public float m_AdditionalBulletHeight;
	private Transform mCameraTransform;
	private Transform mTransform;
	
	private float mTotalTime;
	private float mStartTime;
	private Vector3 mStartPositionW;
	private Vector3 mEndPositionLRel;
	
	private float mCurveParamA;
	private float mCurveParamB;
	private float mCurveParamC;
	
	
	public override void Shoot(EFObject owner, bool isCrt = false)
	{
		base.Shoot(owner,false);


		mCameraTransform = EFCamera.instance.transform;
		mTransform = transform;
		
		var to_world = mCameraTransform.worldToLocalMatrix;
		
		mStartPositionW = mTransform.position;
		var endPositionW = mTarget.transform.position;
		
		var distance = Vector3.Distance(mStartPositionW, endPositionW);
		mTotalTime = distance / m_HorizontalSpeed;
		mStartTime = Time.time;
		
		var startPositionLRel = to_world.MultiplyPoint3x4(mStartPositionW);
		var endPositionLRel = to_world.MultiplyPoint3x4(endPositionW);
		mEndPositionLRel = endPositionLRel - startPositionLRel;
		
		if (m_AdditionalBulletHeight <= 0)
			throw new Exception("The value of property 'm_AdditionalBulletHeight' must be above zero");
		
		// C is the apex height above the start, B shifts the vertex so the curve passes through
		// the end, and A makes y equal 0 at x = 0. Example: an end point of (4, 0) with extra
		// height 1 gives C = 1, B = -2 and A = -0.25, with the apex at x = 2.
		mCurveParamC = Mathf.Max(mEndPositionLRel.y, 0) + m_AdditionalBulletHeight;
		mCurveParamB = - mEndPositionLRel.x / ( 1.0f + Mathf.Sqrt(1.0f - mEndPositionLRel.y / mCurveParamC) );
		mCurveParamA = - mCurveParamC / (mCurveParamB * mCurveParamB);

		XCEffectManager.instance.EffectBombStart(transform.position);
	}
	
	
	public override void UpdateLogic()
	{
		if (mHitted)
			return ;
		
		var time = Time.time - mStartTime;
		var timeToEnd = Mathf.Clamp01(time / mTotalTime);
		
		var positionRel = Vector3.Lerp(Vector3.zero, mEndPositionLRel, timeToEnd);
		positionRel.y = mCurveParamA * Mathf.Pow(positionRel.x + mCurveParamB, 2) + mCurveParamC;
		
		var startPosisionLRel = mCameraTransform.InverseTransformPoint(mStartPositionW);
		var currPositionLRel = startPosisionLRel + positionRel;
		mTransform.position = mCameraTransform.TransformPoint(currPositionLRel);
		
		if (timeToEnd == 1)
		{
			Hit (transform.position);
		}
	}
	
}

/*
 * Drives a tk2d sprite whose clip and horizontal flip are chosen from the facing angle. The
 * subclass's GetClipIds resolves clip ids for an action and level, and it also fills actClockIds
 * and actClockAngle, a ring of directions used for idle rotation. ActionChange and DirectChange
 * turn the facing into an angle for the subclass's CalcDirect, which plays through SetAnimation
 * and PlayAnimation. In RandomRound mode, an idle unit steps around the ring in random runs
 * separated by waits. In normal mode, a finished attack clip hands back to a directional idle
 * clip.
 */
using UnityEngine;
using System.Collections.Generic;
public abstract class AnimControl2D : AnimControl
{
	internal AnimationControlType animControlType;

	public float RandomIdleTime;
	public AnimationStat[] animStatus;
	internal int CurrentActClipId;
	protected bool NeedOnceForCompleteEvent = false;

	protected tk2dAnimatedSprite animSprite;
	protected AnimationDirectClipIds Act;
	protected class AnimationDirectClipIds
	{
		public int mUp;
		public int mRightUp;
		public int mRight;
		public int mRightDown;
		public int mDown;
	}

	/// <summary>
	/// Shared by every instance and both subclasses, keyed only by the clip base name, so the first
	/// lookup of a name fixes the ids reused by all later callers.
	/// </summary>
	protected static Dictionary<string, AnimationDirectClipIds> sDictAnimationClipIdCache = new Dictionary<string, AnimationDirectClipIds>();

	protected abstract AnimationDirectClipIds GetClipIds(AnimationType aniType, int level);
	protected abstract void CalcDirect(float angle);

	/// <summary>
	/// Clip ids around the circle, with slot 0 facing up; slots past the halfway point reuse
	/// right-side clips and are shown flipped.
	/// </summary>
	protected int[] actClockIds;
	protected float[] actClockAngle;
	/// <summary>
	/// Current slot in the ring, wrapped at both ends.
	/// </summary>
	int actClockIndex = 0;
	/// <summary>
	/// Steps taken in the current run; it wraps modulo moveFrame, and reaching zero ends the run.
	/// </summary>
	int actAnimFrameCount = 0;

	protected abstract void SetRandomMoveFrame();
	float waitFrame = 0;
	/// <summary>
	/// Number of steps per run before a pause, rerolled by SetRandomMoveFrame after each wait.
	/// </summary>
	protected int moveFrame = 0;
	bool isSClock = false;
	bool inWait = false;
	float _frameRate = 0;
	public bool NeedAddDirect = true;

	protected override void Awake()
	{
		animSprite = gameObject.GetComponent<tk2dAnimatedSprite>();
		// Starts at the base rate; SetSpeedScale overwrites it with the scaled rate.
		_frameRate = frameRate;
		// Loads the idle clips for the current level before base.Awake calls ActionChange.
		Act = GetClipIds(AnimationType.Idle, _level);
		PlayAnimation(Act.mRightUp);
		RotateAttackPoint(270.0f);
		// Aligns the sprite's forward with the camera's so the sprite faces the view.
		transform.forward = EFCamera.instance.transform.forward;
		animControlType = AnimationControlType.Normal;
		SetRandomMoveFrame();
		base.Awake();
	}
	/// <summary>
	/// Pause between rotation runs, in seconds; rerolled with Rand(2, 5) after each pause.
	/// </summary>
	float waitTime = 2.0f;
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		// Random rotation only happens while idle in RandomRound mode; attack timing still runs
		// through base.UpdateLogic.
		if (animControlType == AnimationControlType.RandomRound && ActType == AnimationType.Idle)
		{
			PlayIdleManualAnimation();
		}
	}

	public override void ActionChange(AnimationType actType, bool needReset = false)
	{
		// Reapplies the stored facing so the new action's clips start in the same direction.
		if (actType != ActType || needReset)
		{
			this.ActType = actType;
			Act = GetClipIds(actType, _level);
			DirectChange(this._forward);
		}
	}

	public override void DirectChange(Vector3 dir)
	{
		// Before Awake has found the sprite, the call is ignored and the facing is not stored.
		if (animSprite == null)
			return;
		_forward = dir;
		// Measures the angle from +z in the xz plane (0 to 180); x < 0 mirrors it to 180 to 360.
		// For example, (-1, 0, 0) gives 90, which becomes 270.
		float angle = Vector3.Angle(new Vector3(0, 0, 1), new Vector3(_forward.x, 0, _forward.z));
		if (_forward.x < 0)
			angle = 360.0f - angle;
		CalcDirect(angle);
	}

	protected void SetAnimation(int clipId)
	{
		// A new attack clip, such as after a direction change, restarts the attack cycle from its
		// delay.
		if (ActType == AnimationType.Attack)
		{
			mTimer = 0f;
			mActionState = ActionState.Pre;
		}
		PlayAnimation(clipId);
	}

	void PlayAnimation(int clipId)
	{
		CurrentActClipId = clipId;
		animSprite.Play(clipId);
		// Applies the current speed-scaled rate to the clip just started.
		animSprite.CurrentClip.fps = _frameRate;
		if (ActType == AnimationType.Attack && animControlType != AnimationControlType.RandomRound)
		{
			// Only normal-mode attacks return to idle on completion; other cases clear any earlier
			// callback.
			animSprite.animationCompleteDelegate = PlayIdleAfterAttack;
		}
		else
		{
			animSprite.animationCompleteDelegate = null;
		}
		// A looping clip would never finish, so Once is what lets the completion callback fire.
		if (NeedOnceForCompleteEvent)
			animSprite.CurrentClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
		else
			animSprite.CurrentClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;

		// Restarts the clip from frame 0 with the updated wrap mode and fps.
		animSprite.Play(animSprite.CurrentClip, 0, animSprite.CurrentClip.fps);
	}

	protected void RotateAttackPoint(float targetAngle)
	{
		if (AttackPoint != null)
		{
			// Rotates by the difference around OrgPoint and then writes the target y exactly, so
			// repeated turns do not accumulate error.
			float curAngle = targetAngle - AttackPoint.localEulerAngles.y;
			AttackPoint.RotateAround(OrgPoint.position, new Vector3(0, 1, 0), curAngle);
			Vector3 angles = AttackPoint.localEulerAngles;
			angles.y = targetAngle;
			AttackPoint.localEulerAngles = angles;
		}
	}

	protected override void AttackComplete()
	{
		// Replays the attack clip so the next cycle shows the swing again.
		PlayAnimation(CurrentActClipId);
	}

	protected override void SAttackComplete()
	{
	}

	void PlayIdleAfterAttack(tk2dAnimatedSprite sprite, int clipId)
	{
		// Cleared first so the handler runs only once per attack.
		animSprite.animationCompleteDelegate = null;
		PlayIdleAnim();
	}

	void PlayIdleAnim()
	{
		float angle = Vector3.Angle(new Vector3(0, 0, 1), new Vector3(_forward.x, 0, _forward.z));
		if (_forward.x < 0)
			angle = 360.0f - angle;
		AnimationDirectClipIds ADCI = GetClipIds(AnimationType.Idle, _level);
		NeedOnceForCompleteEvent = true;
		// Uses eight 45-degree sectors centred on multiples of 45. Angles from 157.5 to 292.5
		// reuse right-side clips flipped. For example, 300 falls between 292.5 and 337.5 and plays
		// mUp unflipped.
		if (angle > (45.0f * 7.0f - 45.0f / 2.0f) && angle <= (360.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mUp); if (animSprite.scale.x < 0) animSprite.FlipX(); }
		else if (angle > (360.0f - 45.0f / 2.0f) || angle <= (45.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mRightUp); if (animSprite.scale.x < 0) animSprite.FlipX(); }
		else if (angle > (45.0f - 45.0f / 2.0f) && angle <= (45.0f * 2.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mRight); if (animSprite.scale.x < 0) animSprite.FlipX(); }
		else if (angle > (45.0f * 2.0f - 45.0f / 2.0f) && angle <= (45.0f * 3.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mRightDown); if (animSprite.scale.x < 0) animSprite.FlipX(); }
		else if (angle > (45.0f * 3.0f - 45.0f / 2.0f) && angle <= (45.0f * 4.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mDown); if (animSprite.scale.x < 0) animSprite.FlipX(); }
		else if (angle > (45.0f * 4.0f - 45.0f / 2.0f) && angle <= (45.0f * 5.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mRightDown); if (animSprite.scale.x > 0) animSprite.FlipX(); }
		else if (angle > (45.0f * 5.0f - 45.0f / 2.0f) && angle <= (45.0f * 6.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mRight); if (animSprite.scale.x > 0) animSprite.FlipX(); }
		else if (angle > (45.0f * 6.0f - 45.0f / 2.0f) && angle <= (45.0f * 7.0f - 45.0f / 2.0f))
		{ animSprite.Play(ADCI.mRightUp); if (animSprite.scale.x > 0) animSprite.FlipX(); }
	}

	void PlayIdleManualAnimation()
	{
		if (!inWait)
		{
			waitFrame += Time.deltaTime;
			// Each step waits RandomIdleTime seconds.
			if (waitFrame > RandomIdleTime)
			{
				waitFrame = 0;
				// Direction is chosen only at the start of a run; a random value above 0.5 walks
				// clockwise (rising index).
				if (actAnimFrameCount == 0)
				{
					if (RandomManager.instance.Get(mUID).value > 0.5f)
						isSClock = true;
					else
						isSClock = false;
				}
				if (isSClock)
					actClockIndex++;
				else
					actClockIndex--;
				int total = actClockIds.Length;

				// Wraps around the ring; for example, in an 8-slot ring, index -1 becomes 7.
				if (actClockIndex >= total)
					actClockIndex = 0;
				else if (actClockIndex < 0)
					actClockIndex = total - 1;

				animSprite.Play(actClockIds[actClockIndex]);
				RotateAttackPoint(actClockAngle[actClockIndex]);
				// Slots up to the halfway slot inclusive show unflipped and later slots flipped;
				// with 8 slots, 0 to 4 are unflipped and 5 to 7 are flipped.
				if (actClockIndex <= total / 2)
				{
					if (animSprite.scale.x < 0) animSprite.FlipX();
				}
				else
				{
					if (animSprite.scale.x > 0) animSprite.FlipX();
				}

				actAnimFrameCount++;
				// With moveFrame 3 the count goes 1, 2, 0, so the pause starts after the third
				// step.
				actAnimFrameCount = actAnimFrameCount % moveFrame;
				if (actAnimFrameCount == 0)
				{
					inWait = true;
				}
			}
		}
		else
		{
			waitFrame += Time.deltaTime;
			// After the pause, it rerolls both the pause length and the run length.
			if (waitFrame > waitTime)
			{
				inWait = false;
				waitFrame = 0;
				waitTime = RandomManager.instance.Get(mUID).Rand(2, 5);
				SetRandomMoveFrame();
			}
		}
	}

	public override float SetSpeedScale(float scale, AttackComponent atkc)
	{
		// The base computes the attack timings and returns scale times frameRate, which becomes
		// both the stored rate and the current clip's fps.
		return _frameRate = animSprite.CurrentClip.fps = base.SetSpeedScale(scale, atkc);
	}
}

/*
 * Sixteen-direction sprite variant. Clip names are the action's base name plus suffixes for up,
 * three right-up steps, right, three right-down steps and down. Left-side facings reuse these
 * clips mirrored. GetClipIds caches the ids per base name and refills a 16-slot ring for idle
 * rotation. CalcDirect picks one of sixteen 22.5-degree sectors, with the matching clip, flip and
 * attack-point angle.
 */
using UnityEngine;

public class AnimControl2D16 : AnimControl2D
{
	protected override AnimationDirectClipIds GetClipIds (AnimationType aniType, int level)
	{
		// An out-of-range level falls back to the first entry.
		if(level >= animStatus.Length || level < 0)
		{
			level = 0;
		}
		
		string sFindName = string.Empty;
		switch(aniType)
		{
		case AnimationType.Idle:
			sFindName = animStatus[level].Idle;	
			// Idle and walk loop; attack and standby play once so their completion callback can
			// fire. This is set even when the ids come from the cache.
			NeedOnceForCompleteEvent = false;
			break;
		case AnimationType.Walk:
			sFindName = animStatus[level].Walk;
			NeedOnceForCompleteEvent = false;
			break;
		case AnimationType.Attack:
			sFindName = animStatus[level].Attack1;
			NeedOnceForCompleteEvent = true;
			break;
		case AnimationType.StandBy:
			sFindName = animStatus[level].StandBy;
			NeedOnceForCompleteEvent = true;
			break;
		}
		
		AnimationDirectClipIds AnicilpCchId;
		AnimationDirectClipIds16 AnicilpIds;
		if(sDictAnimationClipIdCache.TryGetValue(sFindName, out AnicilpCchId))
		{
			// A cached entry is reused without any new name lookups.
			AnicilpIds = AnicilpCchId as AnimationDirectClipIds16;
		}
		else
		{
			AnicilpIds = new AnimationDirectClipIds16();
			// Standby has a single clip, used for every direction.
			if(aniType != AnimationType.StandBy)
			{
				AnicilpIds.mUp = animSprite.GetClipIdByName(sFindName + "U");
				AnicilpIds.mRightUp = animSprite.GetClipIdByName(sFindName + "RU1");
				AnicilpIds.mRightUp2 = animSprite.GetClipIdByName(sFindName + "RU2");
				AnicilpIds.mRightUp3 = animSprite.GetClipIdByName(sFindName + "RU3");
				AnicilpIds.mRight = animSprite.GetClipIdByName(sFindName + "R");
				AnicilpIds.mRightDown = animSprite.GetClipIdByName(sFindName + "RD1");
				AnicilpIds.mRightDown2 = animSprite.GetClipIdByName(sFindName + "RD2");
				AnicilpIds.mRightDown3 = animSprite.GetClipIdByName(sFindName + "RD3");
				AnicilpIds.mDown = animSprite.GetClipIdByName (sFindName + "D");
				
			}else
			{
				AnicilpIds.mUp = animSprite.GetClipIdByName(sFindName);
				AnicilpIds.mRightUp = AnicilpIds.mUp;
				AnicilpIds.mRightUp2 = AnicilpIds.mUp;
				AnicilpIds.mRightUp3 = AnicilpIds.mUp;
				AnicilpIds.mRight = AnicilpIds.mUp;
				AnicilpIds.mRightDown = AnicilpIds.mUp;
				AnicilpIds.mRightDown2 = AnicilpIds.mUp;
				AnicilpIds.mRightDown3 = AnicilpIds.mUp;
				AnicilpIds.mDown = AnicilpIds.mUp;
			}
			sDictAnimationClipIdCache.Add(sFindName, AnicilpIds);
		}
		// The arrays are allocated once per instance but refilled on every call, so the ring
		// follows the latest action.
		if(actClockIds == null)
		{
			actClockIds = new int[16];
			actClockAngle = new float[16];
		}
		// Slots run clockwise from up; slots 9 to 15 repeat slots 7 to 1 and are shown flipped.
		actClockIds[0] = AnicilpIds.mUp;
		actClockIds[1] = AnicilpIds.mRightUp3;
		actClockIds[2] = AnicilpIds.mRightUp2;
		actClockIds[3] = AnicilpIds.mRightUp;
		actClockIds[4] = AnicilpIds.mRight;
		actClockIds[5] = AnicilpIds.mRightDown3;
		actClockIds[6] = AnicilpIds.mRightDown2;
		actClockIds[7] = AnicilpIds.mRightDown;
		actClockIds[8] = AnicilpIds.mDown;
		actClockIds[9] = AnicilpIds.mRightDown;
		actClockIds[10] = AnicilpIds.mRightDown2;
		actClockIds[11] = AnicilpIds.mRightDown3;
		actClockIds[12] = AnicilpIds.mRight;
		actClockIds[13] = AnicilpIds.mRightUp;
		actClockIds[14] = AnicilpIds.mRightUp2;
		actClockIds[15] = AnicilpIds.mRightUp3;
		for(int i= 0;i<16;i++)
		{
			// Angles start at 315 and rise by 22.5, so slot 0 is 315, slot 4 is 405 and slot 15 is
			// 652.5.
			actClockAngle[i] = 315 + i * 22.5f; 
		}
		return AnicilpIds;
	}
	
	/// <summary>
	/// 计算角度.
	/// </summary>
	/// <param name="angle">Angle.</param>
	protected override void CalcDirect (float angle)
	{
		int target_clip_id;
		float target_angle;
		bool anim_flip;
		AnimationDirectClipIds16 nDCI16 = (AnimationDirectClipIds16)Act;
		// Checks run from high to low, so each branch only needs its lower bound. For example, 100
		// fails the 101.25 check, passes 78.75 and gives mRightDown2 at 90.
		if (angle > 348.75f || angle < 11.25f)
		{
			target_clip_id = nDCI16.mRightUp2;
			target_angle = 0.0f;
			// The flag means the sprite must be mirrored. Facings above 303.75 or up to 146.25
			// need positive x scale; those in between need negative.
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 326.25f)
		{
			target_clip_id = nDCI16.mRightUp3;
			target_angle = 337.50f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 303.75f)
		{
			target_clip_id = nDCI16.mUp;
			target_angle = 315.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 281.25f)
		{
			target_clip_id = nDCI16.mRightUp3;
			target_angle = 292.5f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > 258.75f)
		{
			target_clip_id = nDCI16.mRightUp2;
			target_angle = 270.0f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > 236.25f)
		{
			target_clip_id = nDCI16.mRightUp;
			target_angle = 247.5f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > 213.75f)
		{
			target_clip_id = nDCI16.mRight;
			target_angle = 225.0f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > 191.25f)
		{
			target_clip_id = nDCI16.mRightDown3;
			target_angle = 202.5f;
			anim_flip = animSprite.scale.x > 0.0f;

		}
		else if (angle > 168.75f)
		{
			target_clip_id = nDCI16.mRightDown2;
			target_angle = 180.0f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > 146.25f)
		{
			target_clip_id = nDCI16.mRightDown;
			target_angle = 157.5f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > 123.75f)
		{
			target_clip_id = nDCI16.mDown;
			target_angle = 135.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 101.25f)
		{
			target_clip_id = nDCI16.mRightDown;
			target_angle = 112.5f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 78.75f)
		{
			target_clip_id = nDCI16.mRightDown2;
			target_angle = 90.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 56.25f)
		{
			target_clip_id = nDCI16.mRightDown3;
			target_angle = 67.5f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > 33.75f)
		{
			target_clip_id = nDCI16.mRight;
			target_angle = 45.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else
		{
			target_clip_id = nDCI16.mRightUp;
			target_angle = 22.5f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		
		// Only a new clip restarts playback, so a turn within the same sector does not reset the
		// attack timer. An id of -1 is skipped.
		if (animSprite.clipId != target_clip_id)
		{
			if (target_clip_id != -1)
			{
				SetAnimation(target_clip_id);
			}
		}
		
		// The flip is applied even when the clip did not change, so a turn across the mirror line
		// still updates the sprite.
		if (anim_flip)
		{
			animSprite.FlipX();
		}	
		
		RotateAttackPoint(target_angle);
	}

	protected override void SetRandomMoveFrame()
	{
		// Each rotation run is Rand(3, 6) steps long.
		moveFrame = RandomManager.instance.Get(mUID).Rand(3, 6);
	}
	
	protected sealed class AnimationDirectClipIds16 : AnimationDirectClipIds
	{
		public int mRightUp2;
		public int mRightUp3;
		public int mRightDown2;
		public int mRightDown3;
	}
}

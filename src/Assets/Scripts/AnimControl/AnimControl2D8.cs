/*
 * Eight-direction sprite variant. Clips use the suffixes U, RU, R, RD and D, and left-side facings
 * reuse them mirrored. GetClipIds caches the ids per base name and refills an 8-slot ring at
 * 45-degree steps for idle rotation. CalcDirect picks one of eight 45-degree sectors, with its
 * clip, flip and attack-point angle.
 */
using UnityEngine;

public class AnimControl2D8 : AnimControl2D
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
		// On a cache miss the ids are built and added to the cache shared with the 16-direction
		// variant.
		if(!sDictAnimationClipIdCache.TryGetValue(sFindName, out AnicilpCchId))
		{
			AnicilpCchId = new AnimationDirectClipIds();

			// With NeedAddDirect off, or for standby, a single unsuffixed clip serves every
			// direction.
			if(NeedAddDirect && aniType != AnimationType.StandBy)
			{
				AnicilpCchId.mUp = animSprite.GetClipIdByName(sFindName + "U");
				AnicilpCchId.mRightUp = animSprite.GetClipIdByName(sFindName + "RU");
				AnicilpCchId.mRightDown = animSprite.GetClipIdByName(sFindName + "RD");
				AnicilpCchId.mRight = animSprite.GetClipIdByName(sFindName + "R");
				AnicilpCchId.mDown = animSprite.GetClipIdByName (sFindName + "D");
				
			}else
			{
				AnicilpCchId.mUp = animSprite.GetClipIdByName(sFindName);
				AnicilpCchId.mRightUp = AnicilpCchId.mUp;
				AnicilpCchId.mRightDown = AnicilpCchId.mUp;
				AnicilpCchId.mRight = AnicilpCchId.mUp;
				AnicilpCchId.mDown = AnicilpCchId.mUp;
			}
			sDictAnimationClipIdCache.Add(sFindName, AnicilpCchId);
		}
		if(actClockIds == null)
		{
			actClockIds = new int[8];
			actClockAngle = new float[8];
		}
		// Slots run clockwise from up; slots 5 to 7 repeat 3 to 1 and are shown flipped.
		actClockIds[0] = AnicilpCchId.mUp;
		actClockIds[1] = AnicilpCchId.mRightUp;
		actClockIds[2] = AnicilpCchId.mRight;
		actClockIds[3] = AnicilpCchId.mRightDown;
		actClockIds[4] = AnicilpCchId.mDown;
		actClockIds[5] = AnicilpCchId.mRightDown;
		actClockIds[6] = AnicilpCchId.mRight;
		actClockIds[7] = AnicilpCchId.mRightUp;
		for(int i= 0;i<8;i++)
		{
			// For example, slot 2 gets 405 and slot 7 gets 630.
			actClockAngle[i] = 315 + i * 45f; 
		}
		return AnicilpCchId;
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

		// Checks run from high to low. For example, 200 fails 337.5, 292.5 and 247.5, then passes
		// 157.5, giving mRightDown at 180 with negative scale wanted. Facings from 157.5 to 292.5
		// need negative scale.
		if (angle > (360.0f - 45.0f / 2.0f) || angle <= (45.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mRightUp;
			target_angle = 0.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > (45.0f * 7.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mUp;
			target_angle = 315.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > (45.0f * 6.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mRightUp;
			target_angle = 270.0f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > (45.0f * 5.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mRight;
			target_angle = 225.0f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > (45.0f * 4.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mRightDown;
			target_angle = 180.0f;
			anim_flip = animSprite.scale.x > 0.0f;
		}
		else if (angle > (45.0f * 3.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mDown;
			target_angle = 135.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else if (angle > (45.0f * 2.0f - 45.0f / 2.0f))
		{
			target_clip_id = Act.mRightDown;
			target_angle = 90.0f;
			anim_flip = animSprite.scale.x < 0.0f;
		}
		else
		{
			target_clip_id = Act.mRight;
			target_angle = 45.0f;
			anim_flip = animSprite.scale.x < 0.0f;

		}
		
		// Only a new clip restarts playback and the attack timer; an id of -1 is skipped.
		if (animSprite.clipId != target_clip_id)
		{
			if (target_clip_id != -1)
			{
				SetAnimation(target_clip_id);
			}
		}
		
		if (anim_flip)
		{
			animSprite.FlipX();
		}	
		
		RotateAttackPoint(target_angle);
	}
	
	protected override void SetRandomMoveFrame()
	{
		// Each rotation run is Rand(2, 4) steps long.
		moveFrame = RandomManager.instance.Get(mUID).Rand(2, 4);
	}
}

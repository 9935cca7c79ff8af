/*
 * Base for moving units: Init reads level-based stats from predefined avatar data, then StateMove
 * drives the unit along a path each tick. In PvP scenes the path is a two-point line from the unit
 * to its target's attack position, steered by a nav agent when one exists; elsewhere it comes from
 * AStarPath once TraceSeek has requested one. StateMove advances mPathIndex point by point, turns
 * the animation, and calls ArriveAtDestination at the path's end. General-type units flagged
 * throughWall hop walls by lifting the Root child along a parabola.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class EFAvatar : EFObject
{
	/// <summary>
	/// Horizontal distance a wall hop lasts; JumpHeight falls back to exactly zero at this
	/// distance.
	/// </summary>
	private const float JUMP_DIS = 1.5f;
	/// <summary>
	/// How far ahead of the unit the wall probe samples the building map.
	/// </summary>
	private const float JUMP_DECTECT_DIS = 0.1f;
	
	protected Transform		mRoot;
	protected Transform		mShadow;
	protected AnimControl	mAnim;
	
	[SerializeField]
	protected float			mMovementSpeed;
	[SerializeField]
	protected ArmyType 		mArmyType 		= ArmyType.AT_General;
	protected int			mHousingSpace;
	
	protected List<Vector3>	mPathList;
	protected Vector3		mDir;
	protected int			mPathIndex;
	protected bool			mThroughWall = false;
	protected float			mJumpDis	 = 0.0f;
	protected bool			mStartJump 	 = false;
	/// <summary>
	/// Set when a new waypoint starts, so StateMove runs its target-angle check until that check
	/// triggers a re-seek.
	/// </summary>
	protected bool			mNeedTrace	 = false;
	private Transform		mTransform;
	
	/// <summary>
	/// Starts far off the map so the first A* waypoint always differs from it and sets mNeedTrace.
	/// </summary>
	protected Vector3		mNextPos	= new Vector3(10000.0f, 10000.0f, 10000.0f);
	
	protected Vector3		mMoveTarget;
	/// <summary>
	/// While true, StateMove ignores any path and walks straight to mMoveTarget, which SetMoveDest
	/// sets.
	/// </summary>
	public bool	mInTargetMove = false;
	
	public EFObject[]	mPointTarget;
	
	public AnimControl anim
	{
		get
		{
			return mAnim;
		}
	}
	
	public bool throughWall
	{
		get
		{
			return mThroughWall;
		}
		set
		{
			mThroughWall = value;
		}
	}
	
	public ArmyType armyType
	{
		get
		{
			return mArmyType;
		}
	}
	
	public int housingSpace
	{
		get
		{
			return mHousingSpace;
		}
	}
	
	public float moveSpeed
	{
		get
		{
			return mMovementSpeed;
		}
		set
		{
			mMovementSpeed = value;
		}
	}
	
	protected override void Awake()
	{
        base.Awake();
		
		mAnim = GetComponentInChildren<AnimControl>();
		// Root and Shadow children must exist; Shadow is dereferenced straight away and Root is
		// moved during wall hops.
		mRoot = transform.FindChild("Root");
		mShadow = transform.FindChild("Shadow");
		mShadow.transform.localPosition = Vector3.zero;
		
		mTransform = transform;
	}
	
	protected override void InitWithPredefinedData()
	{
		AvatarBasePredefinedData	data	= EFUtility.GetAvatarPredefinedData().GetData(objectID);
		
		mUIYOffset	= data.uiYOffset;
		
		AvatarUpgradePredefinedData upgradeData;
		
		// Levels past the table use its last entry: with 3 entries, levels 4 and 5 read index 2,
		// while level 2 reads index 1.
		if(mLevel >= data.upgradeData.Length + 1)
		{
			upgradeData = data.upgradeData[data.upgradeData.Length - 1];
			mTotalHP		= upgradeData.hitPoints;
		}
		else
		{
			upgradeData	= data.upgradeData[mLevel - 1];
			mTotalHP		= upgradeData.hitPoints;
		}
		
		mCurHP	= mTotalHP;

        // PvP scenes scale the table speed by the PvP reduction factor.
        if(EFCamera.instance.activeSceneManager as XCPVPSceneManager)
        {
            mMovementSpeed = upgradeData.movementSpeed * PvPPredefinedData.Instance.moveSpeedReduce;
        }
        else{
            mMovementSpeed = upgradeData.movementSpeed;
        }
		
		
		mArmyType		= data.armyType;
		mHousingSpace	= data.housingSpace;
	}
	
	public override void Init(ObjectData data)
	{
		uID						= data.uniqueID;
		mLevel					= data.level;
		transform.position		= EFUtility.OneDimenToWorldPos(data.leftTopPos, ObjectType.OT_Avatar);
		
		InitWithPredefinedData();
		
		if(mAnim != null)
		{
			mAnim.uID	= uID;
		}
	}
	
	public override Vector3 GetAttackPosition(EFObject obj, MapPos startPos)
	{
		return transform.position;
	}
	
	public override void UpdateLogic()
	{
        base.UpdateLogic();
		
		mAnim.UpdateLogic();

        // Sends an update message to itself on every logic tick.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Update, uID, uID, 0.0f);
	}
	
	public override void StateSeek()
	{
		// Dropping the path makes the next StateMove fetch or build a fresh one.
		mPathList	= null;
		
		if(mAnim != null)
		{
			mAnim.ActionChange(AnimationType.Idle);
		}
		
		base.StateSeek();
		
		if(mTarget != null)
		{
			mDir	= mTarget.transform.position - transform.position;
			
			if(mAnim != null)
			{
				mAnim.DirectChange(mDir);
			}
		}

        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            if (mNavAgent != null)
            {
                mNavAgent.Stop();
            }
        }
	}
	
	public void SetMoveDest(int moveDis)
	{
		mInTargetMove = true;
		// Point moveDis units along the facing direction; moveDis 3 at the origin facing +z gives
		// (0, 0, 3).
		mMoveTarget = moveDis * transform.forward + mTransform.position;
	}
	
	public override void StateIdle()
	{
		base.StateIdle();

        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            if (mNavAgent != null)
            {
                mNavAgent.Stop();
            }
        }
	}
	
	public virtual void StateMove()
	{
		// The straight-move list is rebuilt each tick with a single point at index 0.
		if(mInTargetMove)
		{
			if(mPathList == null)
			{
				mPathList = new List<Vector3>();
			}
			
			mPathList.Clear();
			
			mPathList.Add(mMoveTarget);
			
			mPathIndex	= 0;
		}
		else if(mPathList == null)
		{
            if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
            {
                mPathList = new List<Vector3>();

                Vector3 targetPos = mTarget.GetAttackPosition(this, MapPos.Null);

                mPathList.Add(transform.position);
                mPathList.Add(targetPos);

                // Index 1 skips the unit's own position and heads for the target.
                mPathIndex = 1;
            }
            else
            {
                mPathList = AStarPath.instance.GetPath(uID);
			
                // A path with one point or none means the unit is already where it should be.
                if(mPathList.Count <= 1)
                {
                    ArriveAtDestination();

                    return;
                }

                mTransform.position	= mPathList[0];
				
                mPathIndex 			= 1;

                Vector3	nextPos		= mPathList[mPathIndex];

                if(!nextPos.Equals(mNextPos))
                {
                    mNeedTrace	= true;
					
                    mNextPos	= mPathList[mPathIndex];
                }
            }
		}
        else if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            // The endpoint is refreshed every tick because the target may move.
            mPathList[1]	= mTarget.GetAttackPosition(this, MapPos.Null);
        }
		
		Vector3		nextDest		= mPathList[mPathIndex];
		// Flattening y keeps the step horizontal.
		nextDest.y					= mTransform.position.y;
		Vector3		trimedPosition	= mTransform.position;
		float 		disSqr  		= EFUtility.Distance(trimedPosition, nextDest);
		float       trimedMoveDis   = mMovementSpeed * Time.deltaTime;
		
		// The distance is compared with the squared step: speed 4 at 0.05 s gives a 0.2 step and a
		// 0.04 threshold, so the unit snaps to the waypoint.
		if(disSqr < trimedMoveDis * trimedMoveDis)
		{
			mTransform.position		= nextDest;
			
			// Pre-increment moves to the next waypoint; running past the last one ends the move.
			if(++mPathIndex > mPathList.Count - 1)
			{
                ArriveAtDestination();
            }
			else
			{
				mNeedTrace	= true;
			}
		}
		else
		{
			mDir	= Vector3.Normalize(nextDest - mTransform.position);

			if(mAnim != null)
			{
				mAnim.DirectChange(mDir);
				mAnim.ActionChange(AnimationType.Walk, false);
			}
			
			if(EFCamera.instance.activeSceneManager is XCPVPSceneManager)
			{
				if(mNavAgent != null)
				{
					mNavAgent.updateRotation = false;
					mNavAgent.SetDestination(nextDest);
					mNavAgent.Resume();	
				}
				else
				{
					mTransform.Translate(mDir * trimedMoveDis);
				}
			}
			else
			{
                mTransform.Translate(mDir * trimedMoveDis);
			}
			
			// Only general-type units that may pass walls try to hop.
			if(throughWall && (int)mArmyType == (int)ArmyType.AT_General)
			{
				JumpThroughWall(trimedMoveDis);
			}

            
			EFAvatar	att	= mTarget as EFAvatar;
			
			// Only moving avatar targets are traced, and only once per waypoint.
			if(att != null && mNeedTrace)
			{
				Vector3		targetDir	= Vector3.Normalize(att.transform.position - transform.position);
				float		angle		= Vector3.Angle(mDir, targetDir);
				
				// A target that drifts outside 30 degrees of the walking direction triggers a
				// fresh path request; clearing the flag stops repeats until the next waypoint.
				if(!(angle >= 0.0f && angle <= 30.0f))
				{
					TraceSeek();
					
					mNeedTrace	= false;
				}
			}
		}
        
	}
	
	public override void StateDestory(int senderID)
    {
		base.StateDestory(senderID);
		
        bool  motoionFlag = false;
        // Object IDs 601 to 607 pass true to the death effect.
        if((int)objectID > 600 && (int)objectID < 608)
        {
            motoionFlag = true;
        }
		gameObject.SetActive(false);
        XCEffectManager.instance.EffectDead(transform.position, motoionFlag); 
	}
	
	public void TraceSeek(EFObject targetObj)
	{
		target	= targetObj;
		
		TraceSeek();
	}
	
	protected virtual void TraceSeek()
	{
		// Enters Seek, asks A* for a path to the single current target and drops the old path, so
		// StateMove later reads the new one by uID.
		mCurState		= EFStateID.STATE_Seek;
		
		List<EFObject>	targetList	= new List<EFObject>();
		
		targetList.Add(mTarget);
		
		AStarPath.instance.FindPath(this, targetList);
		
		mPathList	= null;
	}
	
	protected virtual void ArriveAtDestination()
	{
        // Stops the nav agent, lands any hop and faces the target, then straight moves return to
        // Seek while path moves ask for a state change.
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            if (mNavAgent != null)
            {
                mNavAgent.Stop();
            }
        }
		
		StopJump();
		
		if(mTarget != null)
		{
			mDir	= mTarget.transform.position - transform.position;
			
			if(mAnim != null)
			{
				mAnim.DirectChange(mDir);
			}
		}
		
		if(mInTargetMove)
		{
			mInTargetMove	= false;
			
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, uID, uID, 0.0f);
		}
		else
		{
			MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0.0f);
		}
	}
	
	protected void JumpThroughWall(float moveStep)
	{
		if(!mStartJump)
		{
			Vector3		dectectPos	= transform.position + mDir * JUMP_DECTECT_DIS;
			MapPos		dectecMPos	= EFUtility.WorldPosToMapPos(dectectPos, ObjectType.OT_Building);
			EFBuilding	frontWall	= XCMapManager.instance.arrayMap[dectecMPos.x,dectecMPos.y];
			
			Vector3		destPos		= mPathList[mPathIndex];
			MapPos		destMPos	= EFUtility.WorldPosToMapPos(destPos, ObjectType.OT_Building);
			EFBuilding	destWall	= XCMapManager.instance.arrayMap[destMPos.x,destMPos.y];
			
			// A hop starts only when both the cell just ahead and the cell of the current waypoint
			// hold a wall.
			if(frontWall != null && frontWall.objectID == EFObjectID.BID_Wall && destWall != null && destWall.objectID == EFObjectID.BID_Wall)
			{
				mStartJump		= true;
				mJumpDis		= 0.0f;
			}
		}
		else
		{
			Vector3	position	= mRoot.position;
			
			// Each step adds to the hop distance; at 0.75 the root sits 1.5 high, and past 1.5 it
			// is set back to the ground.
			mJumpDis			+= moveStep;
			
			if(mJumpDis > JUMP_DIS)
			{
				position.y		= 0.0f;
				mStartJump 		= false;
			}
			else
			{
				position.y		= JumpHeight(mJumpDis);
			}
			
			mRoot.position		= position;
		}
	}
	
	protected float JumpHeight(float dis)
	{
		// Parabola that is zero at 0 and 1.5 and peaks at 1.5 when dis is 0.75.
		return -8.0f / 3.0f * Mathf.Pow(dis, 2) + 4.0f * dis;
	}
	
	protected void StopJump()
	{
		// Puts the root back on the ground if the unit stops mid-hop.
		if(mStartJump)
		{
			Vector3	position	= mRoot.position;
			
			position.y			= 0.0f;
			mRoot.position		= position;
			
			mStartJump			= false;
		}
	}
}

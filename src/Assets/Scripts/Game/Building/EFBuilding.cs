/*
 * Runs one placed building on the map: Init loads a stored building and Build starts a new one
 * that is still being placed, and both fill the building and collider rectangles from predefined
 * size data. Every change of operateState calls UpdateOperateState, which swaps materials, the
 * move plane, the arrows and the flicker animations. Move shifts only the current rectangles, so
 * the old rectangles hold the last committed placement: CancelMove restores it, while CompleteMove
 * and the confirm methods overwrite it and re-mark the pathfinding graph. The state handlers keep
 * mBuildingData in step and set mDirty. GetAttackPosition hands attackers target cells from rings
 * around the collider. Awake must run before Init or Build, because it allocates mCorners, which
 * InitRect writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EFBuilding : EFObject
{
	#region 变量
	//y方向上偏移量
	protected const float yStaticOffset = 0.01f;
	/// <summary>
	/// The Moved state lifts the building to this height, twice the static offset. Init and Build
	/// also place it here first, and UpdateOperateState then drops it to yStaticOffset for every
	/// other state.
	/// </summary>
	protected const float yMoveOffset = 0.02f;
	//底座shader名
	protected const string StaticShaderName = "WOE/BuildingStatic";
	protected const string SelectShaderName = "WOE/BuildingSelect";
	protected const string MoveShaderName = "WOE/BuildingMove";
	protected const string MovePlaneShaderName = "WOE/MovePlane";

	/// <summary>
	/// Candidate attack points get weights from these bases plus their step distance from the
	/// nearest point. With equal use counts, an inner point sorts ahead of an outer one while its
	/// step distance stays below 100.
	/// </summary>
	protected const int INNER_WEIGHT = 0;
	protected const int OUTER_WEIGHT = 100;

	protected int mWidth;				//建筑宽度
	protected int mHeight;				//建筑高度
	protected int mColliderWidth;		//碰撞体宽度
	protected int mColliderHeight;		//碰撞体高度
	/// <summary>
	/// Offset in collider cells that InitRect adds to the collider rect's left-top after centring
	/// it inside the building footprint.
	/// </summary>
	protected int mColliderCenterX;		//碰撞体中心和建筑中心的偏移量
	protected int mColliderCenterY;
	protected Transform buildingRoot;	//建筑模型根节点
	protected Transform movePlane;		//移动平面
	protected Transform moveArrows;		//移动箭头
	protected Transform buildingBG;		//建筑底盘
	protected Transform attackRanageBG;		//攻击范围底盘
	protected GameObject buildingCollider;	//用于摄像机射线检测的碰撞体
    /// <summary>
    /// Every Animation under buildingRoot except the first one found, which Awake removes. These
    /// play in the selected and moving states and stop in Static.
    /// </summary>
    private List<Animation> flickerAnims;
    /// <summary>
    /// Every MeshRenderer under buildingRoot. UpdateOperateState replaces their sharedMaterial each
    /// time the state changes.
    /// </summary>
    private MeshRenderer[] buildingRenderers;

	protected BuildingData mBuildingData;		//建筑存储数据
	protected OperateState mOperateState;		//操作状态
	protected MapRect mBuildingRect;			//当前建筑矩形
	protected MapRect mColliderRect;			//当前碰撞体矩形
	protected MapPos mColliderCenter;			//碰撞体中心
	/// <summary>
	/// The old rectangles hold the last committed placement. Move changes only mBuildingRect and
	/// mColliderRect, so these are what CancelMove restores and what CompleteMove clears from the
	/// pathfinding graph.
	/// </summary>
	protected MapRect mOldBuildingRect;			//建筑修改后原始建筑矩形
	protected MapRect mOldColliderRect;			//建筑修改后原始碰撞体矩形
	//协议处理部分变量
	protected BriefInfo mBriefInfo;				//建筑头部信息
	protected UpgradeBar mUpgradeBar;			//建筑进度条
	protected BuildOrNot mBuildOrNot;			//允许建造与否
	protected FormEditCancel mFormEditCancel;	//攻防编辑取消
	protected TargetArrow mTargetArrow;			//被攻击目标箭头提示
	protected bool mDirty;						//保存标志
	
	protected Material mOrginalMat;				//底座原始材质
	/// <summary>
	/// Rebuilt from mOrginalMat on every UpdateOperateState call and set back to null at its end.
	/// The renderers keep the instance they were given.
	/// </summary>
	protected Material mSelectMat;				//底座选中材质
	protected ObjectAnim mAnim;					//建筑动画

	/// <summary>
	/// Built once, on the first GetAttackPosition call, from the collider rect at that moment, and
	/// reused by later calls.
	/// </summary>
	protected List<TargetPoint> mInnerTargetPointList;	//建筑碰撞体内部攻击目标点
	protected List<TargetPoint> mOuterTargetPointList;	//建筑碰撞体外部攻击目标点
	/// <summary>
	/// Refilled on every GetAttackPosition call with the nearest points and their ring neighbours,
	/// then sorted so that index 0 is the answer.
	/// </summary>
	protected List<TargetPoint> mPotentialPointList;	//互斥目标点

	protected bool mCanMove = true;		//是否可以移动，默认为全部可用
	protected bool mVolSelected = false;//是当作空气被点到的（不显示箭头）
	protected bool mSaveToServer = true;	//是否存储建筑到服务器
	/// <summary>
	/// Throttles SetBuildHitEffect to one hit effect per 0.5 s. ClearBuildHitEffect resets it.
	/// </summary>
	private bool inBuildHitEffect = false;
	#endregion
	
	#region 公共变量属性
	public EFBuilding(): base()
	{
	}
	
	/// <summary>
	/// The building rect grown by one cell on every side. Example: leftTop (5,5) at 3x3 gives
	/// leftTop (4,4) at 5x5.
	/// </summary>
	public MapRect BuildingAreaRect
	{
		get
		{
			MapPos leftTopPos = new MapPos(mBuildingRect.leftTop);
			leftTopPos.x--;
			leftTopPos.y--;
			MapRect rect = new MapRect(leftTopPos, mBuildingRect.width + 2, mBuildingRect.height + 2);
			return rect;
		}
	}
	
	/// <summary>
	/// Integer division rounds toward leftTop for even sizes. Example: leftTop.x 10 with width 4
	/// gives 10 + 3/2 = 11.
	/// </summary>
	public MapPos OldBuildingCenter				//取得建筑中心
	{
		get
		{
			int x = mOldBuildingRect.leftTop.x + (mOldBuildingRect.width - 1) / 2;
			int y = mOldBuildingRect.leftTop.y + (mOldBuildingRect.height - 1) / 2;
			return new MapPos(x, y);
		}
	}
	
	public MapRect BuildingRect
	{
		get{ return mBuildingRect;}
	}
	
	public MapRect ColliderRect
	{
		get{ return mColliderRect;}
	}
	
	public MapRect OldBuildingRect
	{
		get{ return mOldBuildingRect;}
	}
	
	public MapRect OldColliderRect
	{
		get{ return mOldColliderRect;}
	}
	
	public BuildingData BuildingData
	{
		get{ return mBuildingData;}
	}
	
	/// <summary>
	/// Reports false whenever mSaveToServer is false, whatever mDirty holds. The setter still
	/// writes mDirty.
	/// </summary>
	public bool Dirty
	{
		get
		{
			if(mSaveToServer == false)
				return false;
			
			return mDirty;
		}
		set{ mDirty = value;}
	}

	public BuildOrNot BuildOrNotUI
	{
		get { return mBuildOrNot;}
	}

	public OperateState operateState
	{
		get
		{
			return mOperateState;
		}
		// UpdateOperateState runs only when the value actually changes, so setting the current
		// state again does not refresh the visuals.
		set
		{
			if (mOperateState != value)
			{
				mOperateState = value;
				UpdateOperateState();
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when no UpgradeBar has been created yet.
	/// </summary>
	public int upgradeLeftTime
	{
		get
		{
			int leftTime = 0;
			if(mUpgradeBar != null)
			{
				leftTime = mUpgradeBar.leftTime;
			}

            return leftTime;

        }
	}

    public bool canMove
    {
        set
        {
            mCanMove = value;
        }
        get
        {
            return mCanMove;
        }
    }

    /// <summary>
    /// The base building sells for 0. Subclasses override this with their own price.
    /// </summary>
    public virtual WorseInt sellPrice//攻防编辑修改
    {
        get
        {
            return 0;
        }
    }

    public bool volSelected
    {
        // Setting true forces the Moved state with a green plane and clears the brief info.
        // mVolSelected is stored before the state changes, so UpdateOperateState keeps the arrows
        // hidden. Setting false only stores the flag.
        set
        {
            mVolSelected = value;
            if (mVolSelected)
            {
                operateState = OperateState.Moved;
                if (movePlane != null)
                {
                    movePlane.GetComponent<Renderer>().material.color = Color.green;
                }
                if (mBriefInfo != null)
                {
                    mBriefInfo.Clear();
                }
            }
        }
        get
        {
            return mVolSelected;
        }
    }

    public ObjectAnim anim
    {
        get { return mAnim; }
    }

	/// <summary>
	/// Four world-space corners of the collider rect, written only by InitRect: left-top, then +x,
	/// then +x and -z, then -z.
	/// </summary>
	public Vector3[] corners
	{
		get
		{
			return mCorners;
		}
	}
	protected Vector3[] mCorners;
    #endregion
    
    #region 生命周期函数
    /// <summary>
    /// Looks up the child transforms by name. buildingRoot must have a "BuildingBase" child with a
    /// Renderer and at least one Animation in its hierarchy, because RemoveAt(0) drops the first
    /// Animation found.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        //读取建筑相关游戏对象
        buildingRoot = transform.FindChild("BuildingRoot");
        buildingBG = transform.FindChild("BGPlane");
        movePlane = transform.FindChild("MovePlane");
        if (movePlane != null)
        {
            // This writes to sharedMaterial, so the shader change reaches every renderer that
            // shares the move-plane material.
            movePlane.GetComponent<Renderer>().sharedMaterial.shader = Shader.Find(MovePlaneShaderName);
        }
        moveArrows = transform.FindChild("MoveArrows");
        mAnim = GetComponentInChildren<ObjectAnim>();
        mOrginalMat = buildingRoot.FindChild("BuildingBase").GetComponent<Renderer>().sharedMaterial;
        flickerAnims = new List<Animation>(buildingRoot.GetComponentsInChildren<Animation>());
        // GetComponentsInChildren also returns buildingRoot's own component. The Selected state
        // plays buildingRoot's Animation separately, so the flicker list starts after the first
        // entry.
        flickerAnims.RemoveAt(0);
        foreach (Animation anim in flickerAnims)
        {
            anim.playAutomatically = false;
        }
        buildingRenderers = buildingRoot.GetComponentsInChildren<MeshRenderer>();
        mCorners = new Vector3[4];
    }

    /// <summary>
    /// Only in an XCLowLimitSceneManager scene, builds a separate BoxCollider on the Obstacles
    /// layer from buildingRoot's box collider. In every scene it then turns buildingRoot's own
    /// collider off.
    /// </summary>
    protected virtual void Start()
    {
        if(EFCamera.instance.activeSceneManager as XCLowLimitSceneManager != null)
        {
            buildingCollider = new GameObject("BuildingCollider");
            buildingCollider.layer = LayerMask.NameToLayer("Obstacles");
            buildingCollider.transform.parent = transform;
            Vector3 bcPos = buildingRoot.localPosition;
            bcPos.y = 0.0f;
            buildingCollider.transform.localPosition = bcPos;

            // Keeps the root's yaw and sets x to 90, so the copied box is laid flat.
            Vector3 bcAngle = buildingRoot.eulerAngles;
            bcAngle.x = 90.0f;
            buildingCollider.transform.eulerAngles = bcAngle;

            BoxCollider bc = buildingCollider.AddComponent<BoxCollider>();
            Vector3 bcenter = (buildingRoot.GetComponent<Collider>() as BoxCollider).center;
            Vector3 bsize = (buildingRoot.GetComponent<Collider>() as BoxCollider).size;
            // The new height is half of (1.414 × original height + 2 × root height). Example:
            // size.y 2 and local y 0.5 give (2.828 + 1) × 0.5 = 1.914, and the centre then rises
            // by 0.957 so that the box sits on y 0.
            bsize.y = (bsize.y * 1.414f + buildingRoot.localPosition.y * 2) * 0.5f;

            bcenter.y += bsize.y * 0.5f;
            bc.center = bcenter;
            bc.size = bsize;
        }
        buildingRoot.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Besides the base clear, removes the brief info, upgrade bar and target arrow components when
    /// they exist.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        if(mBriefInfo != null)
        {
            mBriefInfo.Clear();
        }
        if(mUpgradeBar != null)
        {
            mUpgradeBar.Clear();
        }

        if(mTargetArrow != null)
        {
            mTargetArrow.Clear();
        }
    }

    #endregion

    #region 内部功能函数
    /// <summary>
    /// Loads name, sizes and collider layout by objectID, then hit points, cost, resource and build
    /// time for the current mLevel. mLevel must already hold the wanted level, and current HP is
    /// reset to full.
    /// </summary>
    protected override void InitWithPredefinedData()
	{//初始化预定义属性数据
		BuildingBasePredefinedData baseData = EFUtility.GetBuildingPredefinedData().GetData(objectID);
		
		mName = baseData.name;
		mUIYOffset = baseData.uiYOffset;
		mWidth = baseData.buildingWidth;
		mHeight = baseData.buildingHeight;
		mColliderWidth = baseData.colliderWidth;
		mColliderHeight = baseData.colliderHeight;
		mColliderCenterX = baseData.colliderCenterX;
		mColliderCenterY = baseData.colliderCenterY;
		
		BuildingUpgradePredefinedData upgradeData = EFUtility.GetBuildingPredefinedData().GetUpgradeData(objectID, (int)mLevel);
		mUpgradeResource = upgradeData.buildResource;
		mTotalHP = (WorseInt)upgradeData.hitPoints;
		mCurHP = mTotalHP;
		mUpgradeTime = (WorseInt)EFUtility.ConvertToSec(upgradeData.buildTimeDay, upgradeData.buildTimeHour
			, upgradeData.buildTimeMinute, upgradeData.buildTimeSecond);
        mUpgradeCost = (WorseInt)upgradeData.buildCost;
    }
	
	/// <summary>
	/// Restores a stored building. The order matters: mLevel is set before InitWithPredefinedData
	/// reads level-keyed data, and the sizes are loaded before InitRect uses them. data.leftTopPos
	/// is one-dimensional and is converted to a MapPos first.
	/// </summary>
	public override void Init(ObjectData data)
	{	//数据应用
		mBuildingData = data as BuildingData;
		
		uID = mBuildingData.uniqueID;
		
		mLevel = mBuildingData.level;
		mCurState = (EFStateID)mBuildingData.buildingState;
		
		InitWithPredefinedData();//初始化预定义属性
		
		InitRect(EFUtility.OneDimenToTwoDimen(data.leftTopPos, ObjectType.OT_Building));

		Vector3 pos = EFUtility.LeftTopToBuildingPos(mBuildingRect);
		pos.y = yMoveOffset;
		transform.position = pos;
		
		XCMapManager.instance.UpdateGraph(this, mBuildingRect, true);
		AStarPath.instance.UpdateGraph(mColliderRect, objectID, true);
		
		// mOperateState starts as None, so this change always fires UpdateOperateState, which
		// lowers the building to yStaticOffset.
		operateState = OperateState.Static;

        if (mAnim != null)
        {
            mAnim.SetLevel((int)mLevel);
        }
	}
	
	/// <summary>
	/// Only pushes the current mLevel to the animation. Stats are not reloaded here.
	/// </summary>
	public void SetLevelUp()
    {
        if (mAnim != null)
        {
            mAnim.SetLevel((int)mLevel);
        }
    }

    #endregion

    #region 可共享的功能函数
    /// <summary>
    /// Returns the building to Static, marks both graphs again for the current rectangles, and
    /// sends MSG_RESERVED_Enter to itself.
    /// </summary>
    public virtual void Reset()
    {
        operateState = OperateState.Static;
        XCMapManager.instance.UpdateGraph(this, mBuildingRect, true);
        AStarPath.instance.UpdateGraph(mColliderRect, objectID, true);

        MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, uID, uID, 0f);
    }

    /// <summary>
    /// Has two modes. With startPos Null it is a query: an attacker that already holds a point gets
    /// it back, and otherwise the attacker's current cell is used. With a real startPos the best
    /// point is also claimed: its num rises by one and it is stored for attackers already in
    /// mAttackerIDDict.
    /// </summary>
    public override Vector3 GetAttackPosition(EFObject obj, MapPos startPos)
	{//取得攻击目标点位置（公共的，每对象唯一目标点）
		MapPos attackPos;
		bool bInit = (startPos == MapPos.Null);
		if(bInit && mAttackerIDDict.TryGetValue(obj.uID, out attackPos))
		{
			if(attackPos != MapPos.Null)
				return EFUtility.MapPosToWorldPos(attackPos, ObjectType.OT_Avatar);
		}
		
		MapPos pos = (bInit ? EFUtility.WorldPosToMapPos(obj.transform.position, ObjectType.OT_Avatar) : startPos);
		
		if(mInnerTargetPointList == null)
		{
			//建立建筑碰撞体内部攻击目标点列表
			mInnerTargetPointList = new List<TargetPoint>();
			MapRect curColliderRect = mColliderRect;
			attackPos = curColliderRect.leftTop;
			FindTargetPoint(mInnerTargetPointList, attackPos, curColliderRect.width, curColliderRect.height);
			
			// Builds the outer ring only when the collider is narrower than the footprint measured
			// in collider cells, in both directions. Example: a 3-wide building spans 9 cells, so
			// a 7-cell collider gets an outer ring and a 9-cell one does not.
			if(mBuildingRect.width * 3 > curColliderRect.width && mBuildingRect.height * 3 > curColliderRect.height)
			{
				//建立建筑碰撞体外部攻击目标点列表
				mOuterTargetPointList = new List<TargetPoint>();
				FindTargetPoint(mOuterTargetPointList, new MapPos(attackPos.x - 1, attackPos.y - 1), curColliderRect.width + 2, curColliderRect.height + 2);
			}
		}
		
		//建立互斥点列表
		if(mPotentialPointList == null)
		{
			mPotentialPointList = new List<TargetPoint>();
		}
		else
		{
			mPotentialPointList.Clear();
		}
		
		// Looks for the nearest inner point that AStarPath reports as reachable. When none is
		// reachable, index 0 is used anyway.
		float distance = float.PositiveInfinity;
		int index = -1;
		for(int i = 0; i < mInnerTargetPointList.Count; i ++)
		{
			float curDist = EFUtility.Distance(mInnerTargetPointList[i].pos, pos);
			
			if(curDist < distance && AStarPath.instance.CanBeArrive(mInnerTargetPointList[i].pos))
			{
				index = i;
				distance = curDist;
			}
		}
		if(index == -1)
        {
            index = 0;
        }
		mInnerTargetPointList[index].weight = INNER_WEIGHT;
		mPotentialPointList.Add(mInnerTargetPointList[index]);
		
		distance = float.PositiveInfinity;
        int outIndex = 0;
        // The nearest outer point is chosen by distance alone, with no reachability test.
        if (mOuterTargetPointList != null)
        {
            for(int i = 0; i < mOuterTargetPointList.Count; i ++)
            {
                float curDist = EFUtility.Distance(mOuterTargetPointList[i].pos, pos);

                if(curDist < distance)
                {
                    outIndex = i;
                    distance = curDist;
                }
            }
            mOuterTargetPointList[outIndex].weight = OUTER_WEIGHT;
            mPotentialPointList.Add(mOuterTargetPointList[outIndex]);
        }


        // How many ring steps to take on each side of the nearest point. Example: a 7x7 collider
        // has a 24-point ring and total 3, so up to 7 inner candidates are kept.
        int total = (mColliderWidth + mColliderHeight) / 4;
		for(int i = 0; i < total; i ++)
		{
			int minusIndex = index - i - 1;
			int plusIndex = index + i + 1;
			// Ring indices wrap around because FindTargetPoint lists perimeter cells in order.
			// Example: index 1 with i = 2 gives minusIndex -2, which becomes Count - 2.
			if(minusIndex < 0)
			{
				minusIndex = mInnerTargetPointList.Count + minusIndex;
			}
			if(plusIndex > mInnerTargetPointList.Count - 1)
			{
				plusIndex = plusIndex - mInnerTargetPointList.Count;
			}
			if(AStarPath.instance.CanBeArrive(mInnerTargetPointList[minusIndex].pos))
			{
				mInnerTargetPointList[minusIndex].weight = INNER_WEIGHT + i + 1;
				mPotentialPointList.Add(mInnerTargetPointList[minusIndex]);
			}
			if(AStarPath.instance.CanBeArrive(mInnerTargetPointList[plusIndex].pos))
			{
				mInnerTargetPointList[plusIndex].weight = INNER_WEIGHT + i + 1;
				mPotentialPointList.Add(mInnerTargetPointList[plusIndex]);
			}
			if(mOuterTargetPointList != null)
			{
                int outMinusIndex = outIndex - i - 1;
                int outPlusIndex = outIndex + i + 1;
                if (outMinusIndex < 0)
                {
                    outMinusIndex = mOuterTargetPointList.Count + outMinusIndex;
                }
                if (outPlusIndex > mOuterTargetPointList.Count - 1)
                {
                    outPlusIndex = outPlusIndex - mOuterTargetPointList.Count;
                }
                mOuterTargetPointList[outMinusIndex].weight = OUTER_WEIGHT + i + 1;
                mPotentialPointList.Add(mOuterTargetPointList[outMinusIndex]);
                mOuterTargetPointList[outPlusIndex].weight = OUTER_WEIGHT + i + 1;
                mPotentialPointList.Add(mOuterTargetPointList[outPlusIndex]);
            }
		}
		
		// The sort puts the least-used points first and breaks ties by weight, so an unclaimed
		// inner point close to the attacker wins.
		mPotentialPointList.Sort(SortTargetPointNumCompare);
		
		if(startPos != MapPos.Null)
		{
			mPotentialPointList[0].num ++;//本点被确认使用
			if(mAttackerIDDict.ContainsKey(obj.uID))
			{
				mAttackerIDDict[obj.uID] = mPotentialPointList[0].pos;
			}
		}
		
		return EFUtility.MapPosToWorldPos(mPotentialPointList[0].pos, ObjectType.OT_Avatar);
    }

    /// <summary>
    /// Returns a cell in the column just right of the old collider rect. Workers get a random row
    /// from leftTop.y to leftTop.y + height, because Random.Range's int upper bound is exclusive.
    /// Farmers get the middle row, and others get the top row. Example: leftTop (20,30) at 6x6
    /// gives (26,30), workers y 30 to 36, farmers y 33.
    /// </summary>
    public virtual MapPos GetBuildPosition(EFObjectID objectID)
    {
        MapPos res = mOldColliderRect.leftTop + new MapPos(mOldColliderRect.width, 0);

        if (objectID == EFObjectID.AID_Worker)
        {
            res.y += Random.Range(0, mOldColliderRect.height + 1);
        }
        else if (objectID == EFObjectID.AID_Farmer)
        {
            res.y += (mOldColliderRect.height / 2);
        }

        return res;
    }

    #endregion

    #region 状态相关函数
    /// <summary>
    /// Writes the state into mBuildingData only in the build scene. Once the server time passes
    /// updateEndTime it finishes the upgrade; otherwise it creates or refreshes the progress bar
    /// from the end time and the total upgrade time.
    /// </summary>
    public virtual void StateUpgrade()
    {
        if (mBuildingData.buildingState != (int)mCurState
		    && EFCamera.instance.activeSceneManager is XCBuildSceneManager)
		{
			mBuildingData.buildingState = (int)mCurState;
			mDirty = true;
		}

        if (mAnim != null)
        {
            mAnim.SetInUpdate();
        }

        if (EFCamera.instance.activeSceneManager is XCBuildSceneManager)
        {
            if (EFGlobal.ServerTimeStamp >= mBuildingData.updateEndTime)
            {
                //编辑模式
                if (EFGlobal.instance.isEditMode && this is EFNatural)
                {
                    InitWithPredefinedData();
                    return;
                }

                CompleteUpgrade();
            }
            else
            {
                if (mUpgradeBar == null)
                {
                    mUpgradeBar = gameObject.AddComponent<UpgradeBar>();
                }
                mUpgradeBar.Init(mUIYOffset, mBuildingData.updateEndTime, (int)mUpgradeTime);
            }
        }
	}
	
	/// <summary>
	/// Like StateUpgrade, copies the state into mBuildingData and sets mDirty only in the build
	/// scene.
	/// </summary>
	public override void StateIdle()
    {
        base.StateIdle();
        if (mBuildingData.buildingState != (int)mCurState
		&& EFCamera.instance.activeSceneManager is XCBuildSceneManager)
			{
			    mBuildingData.buildingState = (int)mCurState;
                mDirty = true;
            }
        if (mAnim != null)
        {
            mAnim.SetIdle();
        }
	}
	
	/// <summary>
	/// Only positive damage shows the hit effect, and SetBuildHitEffect limits it to one every 0.5
	/// s.
	/// </summary>
	public override void StateAttacked(AttackMsg msg)
    {
        base.StateAttacked (msg);
		if(msg.damage > 0)
        {
            SetBuildHitEffect();
        }
    }

    /// <summary>
    /// Plays the destruction visuals, sized by collider and width, when an animation exists. It
    /// releases both graph regions before base.StateDestory and notifies a high-limit scene manager
    /// last.
    /// </summary>
    public override void StateDestory(int senderID)
    {
        if (mAnim != null)
        {
            Transform destoryTransform = transform.FindChild("BuildingDestory");
            if (destoryTransform != null)
            {
                RandomSprite randomSprite = destoryTransform.GetComponent<RandomSprite>();
                if (randomSprite != null)
                {
                    randomSprite.Init(mColliderWidth, mColliderHeight);
                }
            }

            mAnim.SetDestory();
            mAnim.EffectDestory(mWidth);
        }

        XCMapManager.instance.UpdateGraph(this, mBuildingRect, false);                           //地图清空                            
        AStarPath.instance.UpdateGraph(mColliderRect, objectID, false);                          //地图清空

        base.StateDestory(senderID);

        XCHighLimitSceneManger sceneManager = EFCamera.instance.activeSceneManager as XCHighLimitSceneManger;
        if (sceneManager != null)
        {
            sceneManager.ObjectDestroyed(this);
        }
    }
    #endregion

    #region 操作相关函数

    /// <summary>
    /// Starts placing a new building. The stats are loaded for the current mLevel, and the building
    /// enters Moved at the nearest free spot that XCMapManager finds. Neither graph is marked yet;
    /// that happens in ConfirmBuild.
    /// </summary>
    public virtual void Build(MapPos leftTopPos)
	{
        InitWithPredefinedData();
		//初始化操作状态
		operateState = OperateState.Moved;
		
		//初始化位置矩形数据
		leftTopPos = XCMapManager.instance.FindEmptyPos(leftTopPos, mWidth, mHeight, 20);
		InitRect(leftTopPos);
        
		Vector3 pos = EFUtility.LeftTopToBuildingPos(mBuildingRect);
		pos.y = yMoveOffset;
		transform.position = pos;
		
		//初始化建造允许标志
		if(mBuildOrNot == null)
			mBuildOrNot = gameObject.AddComponent<BuildOrNot>();
		mBuildOrNot.Init(mUIYOffset);
		
		//初始化可操作性
		if(XCMapManager.instance.IsOccupancy(mBuildingRect))
		{
			if(movePlane != null)
			{
				movePlane.GetComponent<Renderer>().material.color = Color.red;
			}
			mBuildOrNot.canBuild = false;
		}
		else
		{
			if(movePlane != null)
			{
				movePlane.GetComponent<Renderer>().material.color = Color.green;
			}
			mBuildOrNot.canBuild = true;
		}

        if (mAnim != null)
        {
            mAnim.SetLevel(1);
            mAnim.SetIdle();
        }

        //点击建造后设为非被选建筑		
		BrareVioManager.instance.commomUI.OnUnSelect();
		
		//界面属性标签处理
		foreach(EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Hide();
		}
	}
	
	/// <summary>
	/// Commits a placement in the edit scene using the server-side data in inData. The old
	/// rectangles are set to the current position before both graphs are marked at it.
	/// </summary>
	public virtual void ConfirmEditBuild(BuildingData inData)
    {
        operateState = OperateState.Static;

        //清除建筑原始位置的图形和逻辑数据


        mOldBuildingRect.leftTop = mBuildingRect.leftTop;
        mOldColliderRect.leftTop = mColliderRect.leftTop;
        EFCamera.instance.activeSceneManager.ConfirmEditCreateBuilding();

		//刷新建筑的相关数据
		mBuildingData = inData;
        mBuildingData.leftTopPos = EFUtility.TwoDimenToOneDimen(mBuildingRect.leftTop, ObjectType.OT_Building);
        uID = inData.uniqueID;
		mLevel = inData.level;
		mCurState = (EFStateID)mBuildingData.buildingState;
        mDirty = true;
        XCMapManager.instance.UpdateGraph(this, mBuildingRect, true);
        AStarPath.instance.UpdateGraph(mColliderRect, objectID, true);

        XCDataManager.instance.AddEditBuildData(uID);

        // Rally points pass their heroID when their entry is removed from the form-edit list, and
        // all other buildings pass ID_None.
        if (objectID == EFObjectID.BID_RallyPoint)
        {
            //修改：建筑列表
            BrareVioManager.instance.formEditUI.RemoveUiItem(objectID, (int)mLevel, ((RallyPoint)this).heroID);
            //清除：选中记录
            BrareVioManager.instance.formEditUI.ClearAllSelect();
        }
        else
        {
            //修改：建筑列表
            BrareVioManager.instance.formEditUI.RemoveUiItem(objectID, (int)mLevel, EFObjectID.ID_None);
            //清除：选中记录
            BrareVioManager.instance.formEditUI.ClearAllSelect();
        }
        //选择：区域建筑
        if (objectID != EFObjectID.BID_Wall)
        {
            BrareVioManager.instance.formEditUI.SelectAnotherBuilding(objectID, (int)mLevel);
        }

        if (mBuildOrNot != null)
        {
            mBuildOrNot.Clear();
        }

		foreach(EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Show();
		}
        if (attackRanageBG != null)
        {
            attackRanageBG.gameObject.SetActive(true);
            attackRanageBG.GetChild(0).GetComponent<Animation>().Play("AttackRangeDisappear");
        }

        if (mAnim != null)
        {
            mAnim.SetLevel((int)mLevel);
            // The animation resumes the state that came with inData.
            if (mCurState == EFStateID.STATE_Upgrade)
            {
                anim.SetInUpdate();
            }
            else
            {
                anim.SetIdle();
            }
        }
    }
	
	/// <summary>
	/// Commits a newly placed building. It leaves Static visuals behind, starts in the upgrade
	/// state, and gets fresh BuildingData with the current id, level and position.
	/// </summary>
	protected virtual void ConfirmBuild()
	{
		//更改操作状态
		operateState = OperateState.Static;

		//清除建筑原始位置的图形和逻辑数据
		mOldBuildingRect.leftTop = mBuildingRect.leftTop;
        mOldColliderRect.leftTop = mColliderRect.leftTop;
        EFCamera.instance.activeSceneManager.ConfirmCreateBuilding(this);

        //刷新建筑的相关数据
        mCurState = EFStateID.STATE_Upgrade;
		mBuildingData = EFUtility.GetBuildingData(objectID);
		mBuildingData.uniqueID = uID;
		mBuildingData.objectID = (int)objectID;
		mBuildingData.level = mLevel;
		mBuildingData.buildingState = (int)mCurState;
		mBuildingData.leftTopPos = EFUtility.TwoDimenToOneDimen(mBuildingRect.leftTop, ObjectType.OT_Building);
        // In edit mode updateEndTime is left as GetBuildingData returned it. Otherwise
        // construction ends mUpgradeTime seconds from the current server time.
        if(!EFGlobal.instance.isEditMode)
        {
            mBuildingData.updateEndTime = EFGlobal.ServerTimeStamp + mUpgradeTime;
        }
        mDirty = true;
        XCMapManager.instance.UpdateGraph(this, mBuildingRect, true);
        AStarPath.instance.UpdateGraph(mColliderRect, objectID, true);

        if (mBuildOrNot != null)
        {
            mBuildOrNot.Clear();
        }
        
		if(mAnim != null)
        {
            mAnim.SetLevel((int)mLevel); 
            mAnim.SetInUpdate();
        }

        foreach (EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Show();
		}

        // Adds the data to XCDataManager's list only when that uniqueID is not already there and
        // objectID is not 97.
        if (XCDataManager.instance.FindInBuldingData(mBuildingData.uniqueID) == false 
            && mBuildingData.objectID!=97)
        {
            XCDataManager.instance.mBuildingData.Add(mBuildingData);
				}
			}
	
	/// <summary>
	/// Walls and traps are neither selected nor given an operate panel after placement.
	/// </summary>
	protected virtual void ConfirmBuildPost()
	{
		if(objectID != EFObjectID.BID_Wall && (this is TrapBase) == false)
        {
            Select();
        }
        if(objectID != EFObjectID.BID_Wall && (this is TrapBase) == false)
        {
            EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
        }
    }

	protected virtual void CancelBuild()
	{
        //变更操作状态
        operateState = OperateState.Static;

        //清除建造允许标志
        if(mBuildOrNot != null)
			mBuildOrNot.Clear();
		
		EFCamera.instance.activeSceneManager.DestroyObject(this);
		
		foreach(EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Show();
		}
		
		//取消编辑队形建筑
		if(EFCamera.instance.activeSceneManager is XCEditSceneManager && mFormEditCancel != null)
		{
			mFormEditCancel.Clear();
		}
	}
	
	/// <summary>
	/// Sets only the end time and the dirty flag. The state change and the progress bar come from
	/// StateUpgrade.
	/// </summary>
	protected virtual void Upgrade()
	{
        mBuildingData.updateEndTime = EFGlobal.ServerTimeStamp + mUpgradeTime;
        mDirty = true;
	}
	
	/// <summary>
	/// Does nothing unless the building is upgrading. mLevel rises before InitWithPredefinedData,
	/// so the next level's stats load. The experience uses the new level with mUpgradeCost, which
	/// still holds the finished level's cost because the reload comes afterwards.
	/// </summary>
	protected virtual void CompleteUpgrade()
    {//完成升级
        if (mCurState != EFStateID.STATE_Upgrade)
        {
            return;
        }
        XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
        buildSceneManager.MakeWorkerBackHut(uID);

        mLevel = mLevel + 1;

        mBuildingData.level = mLevel;
        mDirty = true;

        if(upgradeTime != 0)
        {
            int exp = EFUtility.BuildingUpgradeExp((int)mLevel, (int)mUpgradeCost);
            XCPlayerManager.instance.Player.AddExp(exp);
        }

        InitWithPredefinedData();                                       //初始化建筑预定义属性

        // Sends MSG_ChangeState to itself to leave the upgrade state.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0f);//改变建筑状态，从建造状态到空闲状态

        if (mUpgradeBar != null)         //进度条显示清空
        {
            mUpgradeBar.Clear();
        }

        // Only when this building is selected are its brief info and operate panel refreshed to
        // the new level. Brief info is skipped while isSelectVol is set.
        if (EFCamera.instance.activeSceneManager.Selected == gameObject)//升级状态，如果是被选建筑，属性标签更新为升级后
        {
            if (mBriefInfo != null && !buildSceneManager.isSelectVol)
                mBriefInfo.Init(mUIYOffset, mName, (int)mLevel);

            if(objectID != EFObjectID.BID_Wall)
                buildSceneManager.UpdateBuildingOperate();
        }

        if (mAnim != null)
        {
            mAnim.SetLevel((int)mLevel);
            if(objectID != EFObjectID.BID_Wall)    
                mAnim.EffectCompleteUpgrade(mWidth);
        }

        RuntimeTask.OnUpgradeComplete(objectID, level);
    }

    /// <summary>
    /// Stops the bar, sends the worker home and ends the upgrade state. A level-0 building was
    /// never finished, so it is queued once for deletion, deselected, destroyed and removed from
    /// the data list.
    /// </summary>
    protected virtual void CancelUpgrade()
    {//取消升级
        if (mUpgradeBar != null)				//升级进度条清除
        {
            mUpgradeBar.Clear();
        }
        EFCamera.instance.buildSceneManager.MakeWorkerBackHut(uID);

        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0f);//状态完成
        //初级建筑取消升级时，此建筑被销毁
        if (mLevel == 0)
        {
            if (!XCPlayerManager.instance.Player.deleteBuildingList.Contains(uID))
                XCPlayerManager.instance.Player.deleteBuildingList.Add(uID);
            EFCamera.instance.buildSceneManager.Selected = null;
            EFCamera.instance.activeSceneManager.DestroyObject(this);

            if (XCDataManager.instance.FindInBuldingData(mBuildingData.uniqueID))
                XCDataManager.instance.mBuildingData.Remove(mBuildingData);
        }
    }
	
	/// <summary>
	/// While the building is being moved, only the sound plays. Otherwise it becomes Selected and
	/// shows brief info. In the edit scene, objects with an ID of 100 or below, or 113 and above,
	/// also get a FormEditCancel button.
	/// </summary>
	protected virtual void Select()
	{//被选中后的操作
		if(operateState != OperateState.Moved)
		{
			//如果不是在移动过程中，更改操作状态为Selected
			operateState = OperateState.Selected;
			
			//创建属性标签
			if(mBriefInfo == null)
				mBriefInfo = gameObject.AddComponent<BriefInfo>();
			mBriefInfo.Init(mUIYOffset, mName, (int)mLevel);
			
			//修改阵型
			if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
			{
                if (!((int)objectID <= OUTER_WEIGHT || (int)objectID >= 113))
				{
					//建筑物不可取消
				}
				else
				{
					if(mFormEditCancel == null)
						mFormEditCancel = gameObject.AddComponent<FormEditCancel>();
					mFormEditCancel.Init(-2);	
				}
			}
		}
        XCMusicManager.instance.SelectAndPutSE(objectID);
	}
	
	/// <summary>
	/// Drops the selection visuals. In the edit scene it also removes the cancel and build-or-not
	/// UI.
	/// </summary>
	protected virtual void UnSelect()
	{
		//更改操作状态，属性标签去除
		operateState = OperateState.Static;
		if(mBriefInfo != null)
		{
			mBriefInfo.Clear();
		}
		
		if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
		{
			if(mFormEditCancel != null)
				mFormEditCancel.Clear();
			if(mBuildOrNot != null)
				mBuildOrNot.Clear();
		}
	}
	
	/// <summary>
	/// Map deltas are in building cells. The collider rect moves three collider cells per building
	/// cell, and the y sign is flipped before the world conversion. Example: delta (1,2) moves the
	/// building rect by (1,2) and the collider by (3,6), and the world offset comes from (1,-2).
	/// </summary>
	protected virtual void Move(MapPos delta)
	{//移动
		operateState = OperateState.Moved;
		
		mBuildingRect.leftTop +=  delta;
		MapPos tempDelta = new MapPos(delta.x * 3, delta.y * 3);
		mColliderRect.leftTop += tempDelta;
		
		delta.y = -delta.y;
		Vector3 deltaPos = EFUtility.DeltaMapPosToWorldPos(delta);
		transform.position += deltaPos;
		
		foreach(EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Hide();
		}
		BrareVioManager.instance.commomUI.showBuildingOperate = false;
	}
	
	/// <summary>
	/// Red with canBuild false when the new rect is occupied, green and buildable when it is free.
	/// </summary>
	protected void AfterMove(bool isOccupancy)
	{//移动改变颜色
		if(movePlane != null)
		{
			Color color = (isOccupancy ? Color.red : Color.green);
			movePlane.GetComponent<Renderer>().material.color = color;
		}
		if(mBuildOrNot != null)
		{
			mBuildOrNot.canBuild = !isOccupancy;
		}
	}
	
	/// <summary>
	/// Puts position and both rectangles back to the committed placement at the static height and
	/// shows the hidden UI hints again.
	/// </summary>
	protected virtual void CancelMove()
	{//取消移动
		operateState = OperateState.Static;
        Vector3 pos = EFUtility.LeftTopToBuildingPos(mOldBuildingRect);
        pos.y = yStaticOffset;
        transform.position = pos;
        mBuildingRect.leftTop = mOldBuildingRect.leftTop;
		mColliderRect.leftTop = mOldColliderRect.leftTop;
		
		foreach(EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Show();
		}
		BrareVioManager.instance.commomUI.ResetBuildingOperate();
	}
	
	/// <summary>
	/// Acts only on a building that is being moved. Clearing the old collider before marking the
	/// new one matters: the two rects can overlap, and the reverse order would erase shared cells.
	/// </summary>
	protected virtual void CompleteMove()
	{//完成移动
		if(operateState != OperateState.Moved)
		{
			return;
		}
		operateState = OperateState.SelectedAfterMoved;
        AStarPath.instance.UpdateGraph(mOldColliderRect, objectID, false);
        AStarPath.instance.UpdateGraph(mColliderRect, objectID, true);
        // The old rectangles now equal the new placement, so the NPC loop below tests containment
        // against the new collider, and GetBuildPosition places NPCs beside it.
        mOldBuildingRect.leftTop = mBuildingRect.leftTop;
		mOldColliderRect.leftTop = mColliderRect.leftTop;
        mBuildingData.leftTopPos = EFUtility.TwoDimenToOneDimen(mBuildingRect.leftTop, ObjectType.OT_Building);
        mDirty = true;

        if(mAnim != null)
        {
            mAnim.EffectPutDown(mWidth);
        }

        // Active NPCs that target this building and now stand inside it are moved to its build
        // position, and the ones that were walking are told they have arrived. Walking ones
        // outside it recompute their path to it.
        foreach (EFObject obj in EFCamera.instance.activeSceneManager.npcDict.Values)
        {
            MapPos pos = EFUtility.WorldPosToMapPos(obj.transform.position, ObjectType.OT_Avatar);
            if (obj.target == this && obj.gameObject.activeSelf)
            {
                if (mOldColliderRect.Contain(pos))
                {
                    obj.transform.position = EFUtility.MapPosToWorldPos(GetBuildPosition(obj.objectID), ObjectType.OT_Avatar);
                    if (obj.State == EFStateID.STATE_Move)
                    {
                        obj.SendMessage("ArriveAtDestination", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    if (obj.State == EFStateID.STATE_Move)
                    {
                        (obj as EFAvatar).TraceSeek(this);
                    }
                }
            }
        }
        XCBuildingAreaManager.instance.UpdateGraphBuild();

        XCMusicManager.instance.PlaySE("13-BuildPutDown");
		
		foreach(EFObjectUI ui in EFObjectUI.uiHintList)
		{
			ui.Show();
		}
		BrareVioManager.instance.commomUI.showBuildingOperate = true;
	}

    #endregion

    #region 其他函数
    /// <summary>
    /// Builds both rectangles and the corners from a building-cell left-top. For non-natural
    /// objects outside the 2 to 41 range on either axis, a reset message is raised but the method
    /// carries on.
    /// </summary>
    protected void InitRect(MapPos leftTop)
    {//初始化各种矩形
        if (!(this is EFNatural))
        {
            if (leftTop.x <= 1 || leftTop.x >= 42 || leftTop.y <= 1 || leftTop.y >= 42)
            {
                EFGlobal.instance.MessageNeedReset(new System.ArgumentOutOfRangeException("leftTop").Message);
            }
        }

        mBuildingRect = new MapRect(leftTop, mWidth, mHeight);
        Vector3 pos = EFUtility.MapPosToWorldPos(leftTop, ObjectType.OT_Building);
        pos.x -= 0.5f;
        pos.z += 0.5f;
        //根据碰撞体大小的不同，为了让碰撞体的中心和建筑的中心的重合，碰撞体自身要有个偏移
        int widthDelta = (mWidth * 3 - mColliderWidth) / 2;
        int heightDelta = (mHeight * 3 - mColliderHeight) / 2;
        pos.x += (0.5f + widthDelta) * 0.33333334f;
        pos.z -= (0.5f + heightDelta) * 0.33333334f;
        //通过刚刚修改过的世界坐标，反算它在小地图中的坐标
        MapPos tempPos = EFUtility.WorldPosToMapPos(pos, ObjectType.OT_Avatar);
        //矩形--起始点坐标基础上加上碰撞体中心和建筑中心的偏移量
        tempPos += new MapPos(mColliderCenterX, mColliderCenterY);
        mColliderRect = new MapRect(tempPos, mColliderWidth, mColliderHeight);

        // The old rectangles start equal to the new ones, so a following CancelMove returns here.
        mOldBuildingRect = new MapRect(mBuildingRect);
        mOldColliderRect = new MapRect(mColliderRect);

		// Collider span between the first and last cell centres, in world units. Example:
		// colliderWidth 7 gives 2.
		float xLength = (mColliderWidth - 1) * 0.33333334f;
		float zLength = (mColliderHeight - 1) * 0.33333334f;
		pos = EFUtility.MapPosToWorldPos(tempPos, ObjectType.OT_Avatar);
		mCorners[0] = pos;
		mCorners[1] = pos + new Vector3(xLength, 0, 0);
		mCorners[2] = pos + new Vector3(xLength, 0, -zLength);
		mCorners[3] = pos + new Vector3(0, 0, -zLength);
    }
    
	/// <summary>
	/// Every state except Moved uses the static height. The arrows are hidden first, and only the
	/// states that want them switch them back on.
	/// </summary>
	protected void UpdateOperateState()
	{//更新当前操作状态
		Vector3 pos = transform.position;
		pos.y = yStaticOffset;
		
		mSelectMat = new Material(mOrginalMat);
		
		if(moveArrows != null)
		{
			moveArrows.gameObject.SetActive(false);
		}
		switch(mOperateState)
		{
		case OperateState.Static:
			pos.y = yStaticOffset;

			if(movePlane != null)
				movePlane.gameObject.SetActive(false);
            if (buildingBG != null)
			{
				buildingBG.gameObject.SetActive(true);
			}
			foreach( Animation anim in flickerAnims)
			{
				anim.Stop();
			}
            // Static restores the original shared material to every renderer.
            for (int i = 0, length = buildingRenderers.Length; i < length; i++)
            {
                buildingRenderers[i].sharedMaterial = mOrginalMat;
            }
            break;
		case OperateState.Selected:
			if(movePlane != null)
				movePlane.gameObject.SetActive(false);
			// Plain Selected shows the arrows only in the build scene. SelectedAfterMoved and
			// Moved show them unless the building was selected as empty space.
			if(EFCamera.instance.activeSceneManager is XCBuildSceneManager && moveArrows != null)
			{
				moveArrows.gameObject.SetActive(true);
			}
            if (buildingBG != null)
            {
                buildingBG.gameObject.SetActive(true);
            }
			// Uses the Animation on buildingRoot itself, the one Awake left out of flickerAnims.
			buildingRoot.GetComponent<Animation>().Play();
			mSelectMat.shader = Shader.Find(SelectShaderName);
            for (int i = 0, length = buildingRenderers.Length; i < length; i++)
            {
                buildingRenderers[i].sharedMaterial = mSelectMat;
            }
			foreach (Animation anim in flickerAnims)
            {
                anim.Play();
            }
			break;
		case OperateState.SelectedAfterMoved:
            if (movePlane != null)
			{
				movePlane.gameObject.SetActive(false);
			}
			if(moveArrows != null && !mVolSelected)
			{
				moveArrows.gameObject.SetActive(true);
			}
			if(buildingBG != null)
			{
				buildingBG.gameObject.SetActive(true);
			}
			mSelectMat.shader = Shader.Find(SelectShaderName);
            for (int i = 0, length = buildingRenderers.Length; i < length; i++)
            {
                buildingRenderers[i].sharedMaterial = mSelectMat;
            }

            foreach (Animation anim in flickerAnims)
            {
                anim.Play();
            }
			break;
		case OperateState.Moved:
			pos.y = yMoveOffset;
			
			if(movePlane != null)
			{
				movePlane.gameObject.SetActive(true);
			}
			if(moveArrows != null && !mVolSelected)
			{
				moveArrows.gameObject.SetActive(true);
			}
            if (buildingBG != null)
            {
                buildingBG.gameObject.SetActive(false);
            }
			mSelectMat.shader = Shader.Find(MoveShaderName);
            for (int i = 0, length = buildingRenderers.Length; i < length; i++)
            {
                buildingRenderers[i].sharedMaterial = mSelectMat;
            }
            foreach (Animation anim in flickerAnims)
            {
                anim.Play();
                // Rewind sends each flicker animation back to its start while moving.
                anim.Rewind();
            }
			break;
		}
		transform.position = pos;
		mSelectMat = null;
	}
	
	/// <summary>
	/// Creates the target arrow on first use and re-initialises it at the UI height on later calls.
	/// </summary>
	public void Aimed()
	{//在其上显示被攻击目标箭头提示
		if(mTargetArrow == null)
		{
			mTargetArrow = gameObject.AddComponent<TargetArrow>();
		}
		mTargetArrow.Init(mUIYOffset);
	}
	
    /// <summary>
    /// Sorts ascending by num, the number of attackers already assigned, and then by weight.
    /// </summary>
    protected int SortTargetPointNumCompare(TargetPoint point1, TargetPoint point2)
    {//以互斥和权重排序
        if (point1.num < point2.num)
        {
            return -1;
        }
        else if (point1.num > point2.num)
        {
            return 1;
        }
        else
        {
            if (point1.weight < point2.weight)
            {
                return -1;
            }
            else if (point1.weight > point2.weight)
            {
                return 1;
            }
        }
        return 0;
    }
	
	/// <summary>
	/// Adds only the outline cells of the rectangle, in ring order: top row left to right, right
	/// column downward by increasing y, bottom row right to left, left column back up. Obstacles
	/// are not checked here; GetAttackPosition tests reachability. For sizes of at least 2 each
	/// cell appears once. Example: (0,0) at 3x3 gives 8 cells, ending at (0,1).
	/// </summary>
	protected void FindTargetPoint(List<TargetPoint> list, MapPos startPos, int width, int height)
	{//从左上格子开始，顺时针查找区域范围内的空地，剔除遮挡物
		int curX = startPos.x;
        int curY = startPos.y;

        int maxX = curX + width;
        int maxY = curY + height;

        int i = curX, j = curY;
        
        while (i < maxX)
        {
            list.Add(new TargetPoint(i, j));
            i++;
        }
        int minusY = maxX - 1;
        for (int k = j + 1; k < maxY; k++)
        {
            list.Add(new TargetPoint(minusY, k));
        }
        int minusX = maxX - 2, minusJ = maxY - 1;
        while (minusX >= curX)
        {
            list.Add(new TargetPoint(minusX, minusJ));
            minusX--;
        }
        int plusI = curX;
        for (int k = minusJ - 1; k > j; k--)
        {
            list.Add(new TargetPoint(plusI, k));
        }
    }

    protected void SetBuildHitEffect()
    {
        if (!inBuildHitEffect)
        {
            XCEffectManager.instance.EffectHitBuilding(transform.position);
            inBuildHitEffect = true;
            StartCoroutine(ClearBuildHitEffect(0.5f));
        }
    }

    IEnumerator ClearBuildHitEffect(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        inBuildHitEffect = false;
    }

    public void FrozenEffect(float duration, Texture texAdd)
    {
        FrozenEffect frozenEffect = GetComponent<FrozenEffect>();
        if (frozenEffect == null)
        {
            frozenEffect = gameObject.AddComponent<FrozenEffect>();
        }
        frozenEffect.Begin(duration, buildingRoot, texAdd);
    }

    /// <summary>
    /// Ignores non-positive times. StateUpgrade runs straight away, so a time already in the past
    /// completes the upgrade immediately in the build scene.
    /// </summary>
    public void SetUpgradeEndTime(int time)
    {
        if (time > 0)
        {
            mBuildingData.updateEndTime = time;
            mDirty = true;
            StateUpgrade();
        }
    }

	/// <summary>
	/// None is the value before the first assignment, so the first state set always counts as a
	/// change.
	/// </summary>
	public enum OperateState
	{//操作状态
		None				= 0,	//无操作
		Static				= 1,	//静态未操作
		Selected			= 2,	//被选中
		SelectedAfterMoved	= 3,	//移动后的被选中
		Moved				= 4,	//移动中
	}
    #endregion
}

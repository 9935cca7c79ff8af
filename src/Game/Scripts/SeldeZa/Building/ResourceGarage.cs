/*
 * Keeps an amount of one resource type for a storage building, capped by a capacity read from
 * predefined data for the building's current level. Each change to the stored amount is clamped
 * and refreshes a three-stage fill animation. Init and upgrade also refresh that stage, and an
 * upgrade of a gold or food store recomputes the player's maximum from the scene manager's total.
 * An attack passes HP and damage to the attached rob component.
 */
using UnityEngine;

public abstract class ResourceGarage : EFBuilding
{
	protected WorseInt mTotalStorageCapacity = 0;						///< 总容量
	protected WorseInt mCurStorageCapacity = 0;							///< 当前容量
	protected Resource mStorageResource;					///< 存储的资源
    protected GarageRobComponent mRobComponent = null;

	/// <summary>
	/// 是否满仓
	/// </summary>
	public bool isFull
	{
		get {return mCurStorageCapacity == mTotalStorageCapacity;}
	}
	
	/// <summary>
	/// 是否为空
	/// </summary>
	public bool isEmpty
	{
		get { return mCurStorageCapacity == 0; }
	}
	
	/// <summary>
	/// 存储资源的类型
	/// </summary>
	public Resource storageResource
	{
        get { return mStorageResource; } 
	}
	
	/// <summary>
	/// 当前存储的容量
	/// </summary>
	public int curStorageCapacity
	{
		get { return (int)mCurStorageCapacity;}
		set 
        { 
            // Clamps into 0..total, so with total 1000 a value of 1200 stores 1000 and -5 stores
            // 0, which lets isFull match exactly.
            mCurStorageCapacity = Mathf.Clamp(value, 0, mTotalStorageCapacity);
            UpdateAnim();
        }
	}
	
	/// <summary>
	/// 存储的总容量
	/// </summary>
	public int totalStorageCapacity
	{
		get { return (int)mTotalStorageCapacity; }
	}

    public GarageRobComponent robComponent
    {
        get { return mRobComponent; }
        set { mRobComponent = value; }
    }

	public override void Clear()
	{
		base.Clear();

        if( mRobComponent != null )
        {
            mRobComponent.Clear();
        }
	}
	
	protected override void InitWithPredefinedData()
	{
		base.InitWithPredefinedData();

		StoragePredefinedData data = EFUtility.GetBuildingPredefinedData().GetData(objectID) as StoragePredefinedData;
		if( data == null )
		{
			// Without storage data, resource type and capacity keep their current values.
			return;
		}
		
		mStorageResource = data.storageResource;
		// The capacity is indexed by the current level, so the level must be a valid index into
		// upgradeData.
		mTotalStorageCapacity = (WorseInt)data.upgradeData[(int)mLevel].maxStored;
	}
	
	public override void Init (ObjectData data)
    {
		base.Init (data);
        UpdateAnim();
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

		if(mStorageResource == Resource.RESOURCE_Gold)
		{
			// The maximum is the scene manager's total for this resource; other resource types
			// skip this.
			XCPlayerManager.instance.Player.InitGoldMax((int)EFCamera.instance.buildSceneManager.GetResourceNumMax(Resource.RESOURCE_Gold));
		}
		else if(mStorageResource == Resource.RESOURCE_Food)
		{
			XCPlayerManager.instance.Player.InitFoodMax((int)EFCamera.instance.buildSceneManager.GetResourceNumMax(Resource.RESOURCE_Food));
		}

        UpdateAnim();
    }

    public override void StateAttacked(AttackMsg msg)
    {
        base.StateAttacked(msg);

        if (mRobComponent != null)
        {
            // Passes the HP left after the base attack handling and the hit's damage; the building
            // is marked dirty only when a rob component exists.
            mRobComponent.Robbed((int)mCurHP, (int)msg.damage);
            mDirty = true;
        }
    }

    protected virtual void UpdateAnim()
    {
        // With total 900, amounts above 600 give stage 2 and amounts above 300 give stage 1, so
        // exactly 600 gives stage 1.
        if (mCurStorageCapacity > mTotalStorageCapacity * 0.666667f)
        { (mAnim as StorageAnim).SetStorageLevel(2); }
        else if (mCurStorageCapacity > mTotalStorageCapacity * 0.333333f)
        { (mAnim as StorageAnim).SetStorageLevel(1); }
        else
        { (mAnim as StorageAnim).SetStorageLevel(0); }
    }
}

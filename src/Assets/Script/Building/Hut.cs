/*
 * A hut owns one worker avatar and records in its data which building that worker is upgrading,
 * with zero meaning idle. The worker is created in Init (outside the edit scene) or in
 * ConfirmBuild. SendWorker records the target building, shows the worker at the birth point and
 * makes it seek. ReceiveWorker clears the record and makes it seek again. On Init, if the recorded
 * building is still upgrading, the worker spawns at that building and is entered at once.
 * Otherwise it spawns hidden at the birth point and any stale record is cleared. Changes to the
 * job mark the data dirty and refresh the build scene's worker count.
 */
using UnityEngine;

public class Hut : EFBuilding
{
    private HutData mHutData;
    private Worker mWorker;

    public Hut()
    {
    }

    /// <summary>
    /// True when no building ID is recorded; zero is the idle marker written by ReceiveWorker and
    /// by Init when it clears a stale job.
    /// </summary>
    public bool isIdle
    {
        get
        {
            if ( mHutData.upgradeBuildingID == 0 )
            {
                return true;
            }
            return false;
        }
    }

    public int upgradeBuildingID
    {
        get
        {
            return mHutData.upgradeBuildingID;
        }
    }

    /// <summary>
    /// Resolves the recorded ID through the active scene manager; the as cast yields null when the
    /// resolved object is not an EFBuilding.
    /// </summary>
    public EFBuilding upgradeBuilding
    {
        get
        {
            return EFCamera.instance.activeSceneManager.GetObjectFromID( mHutData.upgradeBuildingID ) as EFBuilding;
        }
    }

    /// <summary>
    /// A fixed offset of 4,1 map cells from the top-left of mOldColliderRect; the worker spawns
    /// here, and GetBuildPosition returns the same point.
    /// </summary>
    public MapPos birthPoint { get { return mOldColliderRect.leftTop + new MapPos( 4, 1 ); } }

    public override void Reset()
    {
        base.Reset();
        // Only an active worker, meaning one sent out on a job, is told to seek again after a
        // reset.
        if ( mWorker.gameObject.activeSelf )
        {
            WorkerSeekTarget();
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);
        mHutData = mBuildingData as HutData;

        XCSceneManager buildSceneManager = EFCamera.instance.activeSceneManager;
        // In the edit scene, no worker is created here.
        if ( buildSceneManager is XCEditSceneManager )
        {
            return;
        }

        // Resume case: the recorded building is still upgrading, so the worker spawns at that
        // building's build position for this hut's object ID and sends an Enter message to itself.
        if ( upgradeBuildingID != 0 && upgradeBuilding != null && upgradeBuilding.State == EFStateID.STATE_Upgrade )
        {
            mWorker = buildSceneManager.OnCreate( new AvatarData( EFObjectID.AID_Worker, 1, upgradeBuilding.GetBuildPosition( objectID ), true ) ) as Worker;
			mWorker.hut = this;
            MessageRouter.instance.SendMessage( EFMessageID.MSG_RESERVED_Enter, mWorker.uID, mWorker.uID, 0.0f );
        }
        else
        {
            mWorker = buildSceneManager.OnCreate( new AvatarData( EFObjectID.AID_Worker, 1, birthPoint, true ) ) as Worker;
			mWorker.hut = this;
            mWorker.gameObject.SetActive( false );

            // The worker stays hidden until SendWorker. If an ID is stored but that building is
            // gone or no longer upgrading, the job is cleared and the data marked dirty.
            if (mHutData.upgradeBuildingID != 0)
            {
                if ((upgradeBuilding != null && upgradeBuilding.State != EFStateID.STATE_Upgrade )
                    || upgradeBuilding == null)
                {
                    mHutData.upgradeBuildingID = 0;
                    mDirty = true;
                }
            }
        }
    }

    public override MapPos GetBuildPosition(EFObjectID objectID)
    {
        return birthPoint;
    }

    public override void Build( MapPos leftTopPos )
    {
        base.Build( leftTopPos );

        if (!(EFCamera.instance.activeSceneManager is XCEditSceneManager))
        {
            HutPredefinedData _data = EFUtility.GetBuildingPredefinedData().hut;
            int count = EFCamera.instance.activeSceneManager.GetBuildingCount(objectID, 0, false);
            // The gem cost is indexed by the count of huts minus one, so with a count of 1 it
            // reads gemNeed[0].
            mUpgradeCost = _data.gemNeed[count - 1 ];
        }
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();
        mHutData = mBuildingData as HutData;
        
        //build a worker here 
        mWorker = EFCamera.instance.activeSceneManager.OnCreate( new AvatarData( EFObjectID.AID_Worker, 1, birthPoint, true ) ) as Worker;
		mWorker.hut = this;
        mWorker.gameObject.SetActive( false );
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

        EFCamera.instance.buildSceneManager.UpdateWorkerNum();
    }

    public void SendWorker( EFBuilding building )
    {
        // A building with zero upgrade time gets no worker, and the hut's state is left unchanged.
        if ( building.upgradeTime == 0 )
        {
            return;
        }

        mHutData.upgradeBuildingID = building.uID;
        mDirty = true;

        // A hidden worker is moved back to the birth point before it is shown; an already active
        // worker keeps its position and just retargets.
        if ( !mWorker.gameObject.activeSelf )
        {
            mWorker.transform.position = EFUtility.MapPosToWorldPos( birthPoint, ObjectType.OT_Avatar );
        }
        mWorker.gameObject.SetActive( true );
        WorkerSeekTarget();
        EFCamera.instance.buildSceneManager.UpdateWorkerNum();
    }

    public void ReceiveWorker()
    {
        mHutData.upgradeBuildingID = 0;
        mDirty = true;
        WorkerSeekTarget();
        EFCamera.instance.buildSceneManager.UpdateWorkerNum();
    }

    public void WorkerSeekTarget()
    {
        if ( !mWorker.gameObject.activeSelf )
        {
            return;
        }

        // Pending delayed messages for the worker are dropped first, so an older scheduled message
        // does not arrive after the new Seek state.
        MessageRouter.instance.RemoveDelayedMessage( mWorker.uID );
        MessageRouter.instance.SendSetStateMessage( EFStateID.STATE_Seek, mWorker.uID, mWorker.uID, 0.0f );
    }
}

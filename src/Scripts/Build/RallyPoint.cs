/*
 * Ties a defence building to one hero by id. It looks the hero up in the scene's shrine, shows a
 * sprite chosen by that id on its base and supplies the hero with patrol tiles around itself. Each
 * logic update posts an update message to itself, and a seek that finds a target posts a state
 * change. StateAttack swaps the hero's state machine for a HeroStateMachine and enters the global
 * state. Moving the building records the new left-top position in the hero's data and sends the
 * hero back to seek. The building is excluded from server saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class RallyPoint : EFBuilding
{
    /// <summary>
    /// Called once from ConfirmBuild with this building, then cleared so it cannot fire again.
    /// </summary>
    public delegate void ConfirmDefence(RallyPoint rp);
    public ConfirmDefence confirmDefenceDel;

    [SerializeField] protected EFObjectID mHeroID;
    protected Hero mHero = null;
    protected List<MapPos> mMovePosList = null;
    [SerializeField] protected float mAttackRange = 0.0f;

    /// <summary>
    /// Patrol offsets run from -2 to +3 building cells on each axis, a 6 by 6 square.
    /// </summary>
    private const int PATROL_RANGE = 3;

    /// <summary>
    /// Setting the id clears mHero and looks it up again in the shrine, if one exists. It then
    /// picks the base sprite by the enum name minus its first four characters. Aphrodite and
    /// Artemis share Athena's sprite, and Spartacus and Zeus share Centurion's.
    /// </summary>
    public EFObjectID heroID
    {
        get { return mHeroID; }
        set
        {
            mHeroID = value;
            mHero = null;

            Shrine shrine = EFCamera.instance.activeSceneManager.shrine;
            if (null != shrine)
            {
                shrine.heroDict.TryGetValue(mHeroID, out mHero);
            }

            Transform root = buildingRoot.FindChild("BuildingBase");
            if (null != root)
            {
                tk2dSprite sp = root.GetComponent<tk2dSprite>();

                if (heroID == EFObjectID.HID_Aphrodite || heroID == EFObjectID.HID_Artemis)
                {
                    sp.spriteId = sp.GetSpriteIdByName(EFObjectID.HID_Athena.ToString().Substring(4));
                }

                else if (heroID == EFObjectID.HID_Spartacus || heroID == EFObjectID.HID_Zeus)
                {
                    sp.spriteId = sp.GetSpriteIdByName(EFObjectID.HID_Centurion.ToString().Substring(4));
                }

                else
                {
                    sp.spriteId = sp.GetSpriteIdByName(mHeroID.ToString().Substring(4));
                }
            }
        }
    }
    public Hero hero
    {
        get { return mHero; }
    }

    public float attackRange
    {
        get { return mAttackRange; }
    }

    protected override void Awake()
    {
        base.Awake();

        mSaveToServer = false;

        mMovePosList = new List<MapPos>();
    }

    /// <summary>
    /// The empty override keeps the base Start logic from running for this building.
    /// </summary>
    protected override void Start()
    {
    }

    public override void UpdateLogic()
    {
        // Replaces the base per-tick logic with a zero-delay update message that the building
        // sends to itself.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Update, uID, uID, 0.0f);
    }

    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();

        RallyPointPredefinedData data = EFUtility.GetBuildingPredefinedData().rallyPoint;

        mAttackRange = data.attackRange;

        if (null != attackRanageBG)
            attackRanageBG.localScale = new Vector3(mAttackRange * 2.0f, 1.0f, mAttackRange * 2.0f);
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);

        if (null != attackRanageBG)
            attackRanageBG.gameObject.SetActive(false);
    }

    public override void Reset()
    {
        base.Reset();

        if (null != attackRanageBG)
            attackRanageBG.gameObject.SetActive(false);
    }

    public override void StateSeek()
    {
        base.StateSeek();

        if (null != mTarget)
        {
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0.0f);
        }
    }

    /// <summary>
    /// The swap happens only when the hero has an EFStateMachine. The old machine is destroyed and
    /// a HeroStateMachine attached, the hero's delayed messages are dropped, and the hero enters
    /// STATE_Gobal.
    /// </summary>
    public void StateAttack()
    {
        mCurState = EFStateID.STATE_Attack;

        if (null != mHero)
        {
            EFStateMachine sm = mHero.GetComponent<EFStateMachine>();
            if (null != sm)
            {
                Destroy(sm);

                EFStateMachine heroSm = mHero.gameObject.AddComponent<HeroStateMachine>();
                mHero.SetStateMachine(heroSm);

                MessageRouter.instance.RemoveDelayedMessage(mHero.uID);
                mHero.State = EFStateID.STATE_Gobal;
                MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, mHero.uID, mHero.uID, 0.0f);
            }
        }
    }

    public override void Build(MapPos leftTopPos)
    {
        base.Build(leftTopPos);

        if (null != attackRanageBG)
            attackRanageBG.gameObject.SetActive(true);
    }

    protected override void Select()
    {
        base.Select();

        if (null != attackRanageBG)
        {
            attackRanageBG.gameObject.SetActive(true);
            attackRanageBG.GetChild(0).GetComponent<Animation>().Play("AttackRangeAppear");
        }

        // Finds the hero lazily if it is still unknown, and only when the shrine holds at least
        // one hero.
        if (null == mHero)
        {
            Shrine shrine = EFCamera.instance.activeSceneManager.shrine;
            if (null != shrine && shrine.heroDict.Count > 0)
            {
                shrine.heroDict.TryGetValue(mHeroID, out mHero);
            }
        }

        // The building can move only when a hero is bound, except in the edit scene where moving
        // is always allowed.
        mCanMove = null != mHero;

        if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
        {
            mCanMove = true;
        }
    }

    protected override void UnSelect()
    {
        base.UnSelect();

        if (null != attackRanageBG)
        {
            attackRanageBG.gameObject.SetActive(true);
            attackRanageBG.GetChild(0).GetComponent<Animation>().Play("AttackRangeDisappear");
        }
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();

        if (confirmDefenceDel != null)
        {
            confirmDefenceDel(this);
            confirmDefenceDel = null;
        }
    }

    public override void ConfirmEditBuild(BuildingData inData)
    {
        base.ConfirmEditBuild(inData);

        if (EFCamera.instance.activeSceneManager is XCEditSceneManager)
        {
            HeroData data = null;
            XCPlayerManager.instance.Player.heroDict.TryGetValue(heroID, out data);
            if (null != data)
            {
                data.defenceEditPos = mBuildingData.leftTopPos;
            }
        }
    }

    protected override void CompleteMove()
    {
        base.CompleteMove();

        if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
        {
            HeroData data = null;
            XCPlayerManager.instance.Player.heroDict.TryGetValue(heroID, out data);
            if (null != data)
            {
                data.defenceEditPos = mBuildingData.leftTopPos;
            }
        }
        else
        {
            // Outside the edit scene, nothing is recorded without a hero. Otherwise the defence
            // position is saved and marked dirty before the hero is sent to seek.
            if (null == mHero)
                return;

            mHero.heroData.defencePos = mBuildingData.leftTopPos;
            mHero.heroData.IsDirty = true;

            MessageRouter.instance.RemoveDelayedMessage(mHero.uID);
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, mHero.uID, mHero.uID, 0.0f);
        }
    }

    public override Vector3 GetAttackPosition(EFObject obj, MapPos startPos)
    {
        return EFUtility.MapPosToWorldPos(GetHeroPosition(), ObjectType.OT_Avatar);
    }

    /// <summary>
    /// Rebuilds the tile list on every call. Without a hero it takes the middle index, so 100 tiles
    /// give index 50. With a hero it draws from the random stream RandomManager keeps for the
    /// hero's uID.
    /// </summary>
    public MapPos GetHeroPosition()
    {
        UpdateMovePosList();

        int random = 0;
        if (null == mHero)
        {
            random = mMovePosList.Count / 2;
        }
        else
        {
            random = RandomManager.instance.Get(mHero.uID).Rand(mMovePosList.Count);
        }

        return mMovePosList[random];
    }

    /// <summary>
    /// Offsets the building's left-top cell from -2 to +3 on both axes and keeps cells inside the
    /// map border. Each cell is expanded into avatar tiles with ConvertMacroToMicro, and unwalkable
    /// tiles are then dropped.
    /// </summary>
    void UpdateMovePosList()
    {
        mMovePosList.Clear();

        List<MapPos> offsetPosList = new List<MapPos>();

        for (int i = -PATROL_RANGE + 1; i <= PATROL_RANGE; ++i)
        {
            for (int j = -PATROL_RANGE + 1; j <= PATROL_RANGE; ++j)
            {
                MapPos billPos = new MapPos(EFUtility.OneDimenToTwoDimen(mBuildingData.leftTopPos, ObjectType.OT_Building));

                billPos.x += i;
                billPos.y += j;

                if (XCMapManager.instance.CheckMapBorder(billPos))
                    offsetPosList.Add(billPos);
            }
        }

        foreach (MapPos pos in offsetPosList)
        {
            mMovePosList.AddRange(EFUtility.ConvertMacroToMicro(pos));
        }

        // The removal loop runs backwards so that RemoveAt does not skip the next entry.
        for (int i = mMovePosList.Count - 1; i >= 0; --i)
        {
            if (!AStarPath.instance.IsWalkable(mMovePosList[i]))
            {
                mMovePosList.RemoveAt(i);
            }
        }
    }

    protected override void FindTarget()
    {
        target = EFCamera.instance.activeSceneManager.GetTarget(this);
    }
}

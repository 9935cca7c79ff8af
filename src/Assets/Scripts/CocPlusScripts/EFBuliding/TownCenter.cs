/*
 * Models a town center that stores gold and food, each capped by a per-level maximum read from
 * predefined building data. Attacks are passed to an optional rob component. When destroyed inside
 * a battle scene, it awards the player experience and, for some battle types, counts achievement
 * and task progress. When an upgrade completes, it flags the player's town center level and
 * recomputes the resource caps from the build scene.
 */
using UnityEngine;
using EZProtocol;

public class TownCenter : EFBuilding
{
    #region Member
	[SerializeField]
    private int					mCurStoredGold;
    [SerializeField]
    private int					mCurStoredFood;
    private WorseInt			mMaxStoredGold		= (WorseInt)0;
    private WorseInt			mMaxStoredFood		= (WorseInt)0;
	
	private TownCenterRobComponent mRobComponent;
	#endregion
	
    #region Properties
    public int curStoredGold
    {
        get { return mCurStoredGold; }
        // The clamp uses the current maximum, which starts at 0, so any value set before
        // InitWithPredefinedData runs ends up as 0. With a maximum of 5000, setting 6000 gives
        // 5000 and setting -10 gives 0.
        set { mCurStoredGold = Mathf.Clamp(value, 0, mMaxStoredGold); }
    }
    public int curStoredFood
    {
        get { return mCurStoredFood; }
        set { mCurStoredFood = Mathf.Clamp(value, 0, mMaxStoredFood); }
    }
    public int maxStoredGold { get { return mMaxStoredGold; } }
    public int maxStoredFood { get { return mMaxStoredFood; } }
	
	public TownCenterRobComponent robComponent
	{ 
		get{ return mRobComponent; } 
		set{mRobComponent = value;} 
	}
    #endregion

    #region Method
	public override void Clear ()
	{
		base.Clear ();
		
		if(mRobComponent != null)
		{
			mRobComponent.Clear();	
		}
	}
	
    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();

        TownCenterPredefinedData pd = EFUtility.GetBuildingPredefinedData().townCenter;
        // mLevel is used directly as an index into upgradeData, so it must be a valid index there.
        mMaxStoredGold = pd.upgradeData[mLevel].maxStoredGold;
        mMaxStoredFood = pd.upgradeData[mLevel].maxStoredFood;
    }
	
	public override void Init (ObjectData data)
	{
		base.Init (data);
	}

    public override void StateAttacked(AttackMsg msg)
    {
        base.StateAttacked(msg);
		
		if(mRobComponent != null)
		{
			// Gives the rob component the current HP and the damage taken, and marks the building
			// dirty only when such a component exists.
			mRobComponent.Robbed(mCurHP, msg.damage);
			mDirty = true;
		}
    }

    public override void StateDestory(int senderID)
    {
        base.StateDestory(senderID);

        XCBattleSceneManager sm = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if (sm != null)
        {

            // Uses the scene's town center level rather than this instance's. For example, level 4
            // gives 20 experience.
            int exp = sm.townCenter.level*5;
            MePlayerData player = XCPlayerManager.instance.Player;
            player.AddExp(exp);
            EFGameManager.BattleType battleType = EFGameManager.instance.battleType;

            // Experience is awarded in any battle scene, but achievement and task progress count
            // only for these three battle types.
            if ((battleType == EFGameManager.BattleType.NormalBattle)
                || (battleType == EFGameManager.BattleType.AppointBattle)
                || (battleType == EFGameManager.BattleType.CityBattle))
            {
                AchievementPreData.UpdateAchievement(12, 1);
                EmpireTaskExtraData.AddUpdateData(1051136, 1);
            }

        }
    }
	
	protected override void CompleteUpgrade()
	{
		base.CompleteUpgrade ();

		MePlayerData playerData = XCPlayerManager.Me;
        playerData.NeedUpdateTownCenterLevel = true;
        playerData.InitGoldMax(EFCamera.instance.buildSceneManager.GetResourceNumMax(Resource.RESOURCE_Gold));
        playerData.InitFoodMax(EFCamera.instance.buildSceneManager.GetResourceNumMax(Resource.RESOURCE_Food));
	}
    #endregion
}

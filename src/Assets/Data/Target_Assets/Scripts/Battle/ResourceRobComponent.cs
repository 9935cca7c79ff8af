/*
 * Works out how much of one resource (gold or food) attackers take from a building as it is
 * damaged, and applies that loss everywhere it shows. Init stores the totals and looks up the
 * battle scene manager and the opponent's data. Robbed is then called on each hit. It turns
 * accumulated damage into a robbed amount and lowers the remaining count. It credits the build
 * scene, updates the manager tallies, the opponent's stock, the battle UI and achievements, then
 * refreshes the storage animation and the loot particle. Clear hands that particle back to the
 * effect manager.
 */
using UnityEngine;

public class ResourceRobComponent : MonoBehaviour
{
    [SerializeField]
	protected WorseInt mTotalRobCount = 0;
    [SerializeField]
	protected WorseInt mCanRobCount = 0;
    [SerializeField]
    protected int mTotalHP;// 资源点总耐久
    protected StorageAnim mAnim;// 满的时候是像几个堆起来的样子
    protected XCBattleSceneManager mManager;
    protected Resource mRobResource;
    protected PlayerData mOpponentData;

    protected int mAccumDamage;// 攻击造成的累积伤害
    private int mTotalCapacity;
    private ParticleSystem mLootEffect;

    public int robCount
    {
        get { return mTotalRobCount; }
    }

    /// <summary>
    /// 若totalCapacity和TotalRobCount相等，直接用另个Init函数
    /// </summary>
    /// <param name="totalCapacity">总资源容量</param>
    public void Init(Resource resource,  int totalRobCount, int totalCapacity, int totalHP, ObjectAnim anim = null)
    {
        // The other Init sets capacity equal to totalRobCount, so capacity must be overwritten
        // after the call, not before.
        Init(resource, totalRobCount, totalHP, anim);
        mTotalCapacity = totalCapacity;
    }

    public void Init(Resource resource, int totalRobCount, int totalHP, ObjectAnim anim = null)
    {
        mRobResource = resource;
        mTotalRobCount = totalRobCount;
        // The remaining amount starts full and only goes down, in Robbed.
        mCanRobCount = mTotalRobCount;
        mTotalCapacity = totalRobCount;
        mTotalHP = totalHP;
        mAnim = anim as StorageAnim;
        mAccumDamage = 0;
        // If the active scene manager is not an XCBattleSceneManager, this is null and Robbed
        // always returns 0.
        mManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        mOpponentData = XCPlayerManager.instance.Opponent;
    }

    public void Clear()
    {
        if (mLootEffect != null)
        {
            XCEffectManager.instance.UnSpawnLootObject(mLootEffect.gameObject);
            mLootEffect = null;
        }
    }

    /// <summary>
    /// 根据当前剩余的血量来计算被抢数目
    /// </summary>
    /// <param name="curHP"></param>
    /// <returns></returns>
    public int Robbed(int curHP, int damage)
    {
        // With nothing left, or no battle manager, the hit has no effect and damage is not
        // accumulated.
        if (mCanRobCount == 0 || mManager == null)
        {
            return 0;
        }
        if (EFGameManager.instance.battleType == EFGameManager.BattleType.ChallengeBattle)
        {   
            return 0;
        }
        mAccumDamage += damage;
        int deltaCount = 0;
        if (curHP == 0)
        {
            deltaCount = mCanRobCount;
        }
        else
        {
            // Example: mTotalHP 1000 and mTotalRobCount 500, with 30 accumulated damage, gives
            // 0.03 * 500 = 15 robbed. 1 damage gives 0.5, which truncates to 0. The clamp never
            // takes more than what remains.
            float delta = (float)mAccumDamage / (float)mTotalHP;
            deltaCount = Mathf.Clamp((int)(delta * mTotalRobCount), 0, (int)mCanRobCount);
            if (deltaCount != 0)
            {
                // The accumulator is reset only when something was taken, so small hits that round
                // down to 0 add up until they yield at least 1.
                mAccumDamage = 0;
            }
        }
        mCanRobCount -= deltaCount;
        // This runs even when deltaCount is 0.
        EFCamera.instance.buildSceneManager.ChangeResource(mRobResource, deltaCount, 6, true);
        if (mRobResource == Resource.RESOURCE_Gold)
        {
            mManager.goldPlundered += deltaCount;
            mManager.canRobGoldCount -= deltaCount;

            // The opponent's stored gold is reduced directly only when this object has no
            // ResourceCollector.
            ResourceCollector component = gameObject.GetComponent<ResourceCollector>();
            if (component == null)
            {
                mOpponentData.AddGold(-deltaCount);
            }

            if (EFGameManager.instance.battleType == EFGameManager.BattleType.CityBattle)
            {
                BrareVioManager.instance.cityBattleUI.UpdateEnemyGold(mManager.canRobGoldCount);
            }
            else
            {
                BrareVioManager.instance.battleUI.UpdateEnemyGold(mManager.canRobGoldCount);
            }

            AchievementPreData.UpdateAchievement(5, deltaCount);
        }
        else if (mRobResource == Resource.RESOURCE_Food)
        {
            mManager.foodPlundered += deltaCount;
            mManager.canRobFoodCount -= deltaCount;
            ResourceCollector component = gameObject.GetComponent<ResourceCollector>();
            if (component == null)
            {
                mOpponentData.AddFood(-deltaCount);
            }

            if (EFGameManager.instance.battleType == EFGameManager.BattleType.CityBattle)
            {
                BrareVioManager.instance.cityBattleUI.UpdateEnemyFood(mManager.canRobFoodCount);
            }
            else
            {
                BrareVioManager.instance.battleUI.UpdateEnemyFood(mManager.canRobFoodCount);
            }

            AchievementPreData.UpdateAchievement(6, deltaCount);
        }
        if (mAnim != null)
        {
            // Example: with capacity 900, a remaining amount above 600 shows level 2, above 300
            // shows level 1, and anything else shows level 0.
            if (mCanRobCount > mTotalCapacity * 0.666667f)
            {
                mAnim.SetStorageLevel(2);
            }
            else if (mCanRobCount > mTotalCapacity * 0.333333f)
            {
                mAnim.SetStorageLevel(1);
            }
            else
            {
                mAnim.SetStorageLevel(0);
            }
        }
        // The loot particle is spawned once, then replayed whenever it has stopped; Clear releases
        // it.
        if (deltaCount > 0)
        {
            if (mLootEffect == null)
            {
                if (mRobResource == Resource.RESOURCE_Gold)
                {
                    mLootEffect = XCEffectManager.instance.EffectLootGold(transform.position);
                }
                else if (mRobResource == Resource.RESOURCE_Food)
                {
                    mLootEffect = XCEffectManager.instance.EffectLootFood(transform.position);
                }
            }
            else if (mLootEffect.isStopped)
            {
                mLootEffect.Play();
            }
        }
        return deltaCount;
    }
}

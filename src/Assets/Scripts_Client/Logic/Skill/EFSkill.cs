/*
 * Base class for hero skills. Init wires the hero, the TriggerBase on the same object and the
 * subclass's predefined stats, then looks up this hero's PvP skill cost. Subclasses that override
 * Init call it first, because their trigger setup reads values loaded here. UpdateLogic and Reset
 * forward to the trigger. ConfirmTrigger sets the hero's useSkill flag, charging the PvP cost
 * first in a PvP scene.
 */
using ValvaTix; 

using UnityEngine;

public abstract class EFSkill : MonoBehaviour
{
    [SerializeField]
    protected float mTriggerTime;

    [SerializeField]
    protected float mTotalTime;

    protected Hero mHero;
    protected TriggerBase mTrigger;

    private WorseFloat skillCost;

    public float triggerTime
    {
        get { return mTriggerTime; }
    }

    public float totalTime
    {
        get { return mTotalTime; }
    }

    public virtual void Init(Hero hero)
    {
        mHero = hero;
        mTrigger = GetComponent<TriggerBase>();
        mTrigger.Init(this); 

        InitWithPredefinedData();

        //设置技能价值
        skillCost = 99f; 
        for (int i = 0; i < PvPPredefinedData.Instance.pvpSkillCost.Length; i++)
        {
            if (PvPPredefinedData.Instance.pvpSkillCost[i].targetID == hero.objectID) {
                skillCost = PvPPredefinedData.Instance.pvpSkillCost[i].skillCost;
                break;
            }
        }
    }

    //根据策划文案来初始化技能
    protected abstract void InitWithPredefinedData();

    public virtual void UpdateLogic()
    {
        mTrigger.UpdateLogic(); 
    }

    public void Reset()
    {
        mTrigger.Reset();
    }

    public virtual void Trigger()
    {
    }

    //技能触发确认
    public void ConfirmTrigger()
    {
        //PVP模式下 计算技能数值
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            var manager = EFCamera.instance.activeSceneManager as XCPVPSceneManager;
            if (!mHero.friend)
            {
                // The useSkill flag is set and the next skill ID is advanced only when the manager
                // accepts the cost.
                if (manager.UpdateEnemySkillValue(skillCost, mHero.objectID))
                {
                    mHero.useSkill = true;
                    manager.NextSkillEnemyID();
                }
            }
            else
            {
                if (manager.UpdateFriendSkillValue(skillCost, mHero.objectID))
                {
                    mHero.useSkill = true;
                    manager.NextSkillFriendID();
                }
            }
        }
        //非PVP 直接使用
        else
        {
            mHero.useSkill = true;
        }
    }
}

/*
 * Probability-triggered chain lightning that jumps from the hero to successive enemies and hits
 * each enemy at most once per cast. Trigger creates or resets a nested logic object and registers
 * it with the active scene manager. That object does the first hop at once and later hops on a 0.3
 * second timer. Each hop draws a line effect between hop points and a hit effect on the target.
 */
using ValvaTix;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 连锁闪电
/// 每发射闪电间隔0.3秒
/// </summary>
[RequireComponent(typeof(ProbTrigger))]
public class ChainLighting : EFSkill
{
    public GameObject lightObject;
    public GameObject hitObject;

    WorseInt mLightCount;
    WorseInt mAttackValue;
    WorseFloat mProbability;
    ProbTrigger mProbTrigger;

    _ChainLighting _ch;

    protected override void InitWithPredefinedData()
    {
        #region 技能数据
        var preData = EFUtility.GetSkillPreData();
        ChainLightningPredefData data = preData.chainLightning;
        mTriggerTime = data.triggerTime;
        mTotalTime = data.totalTime;
        
        int lv = mHero.level - 1;

        var upgradeData = data.GetUpgradeData(lv);
        mAttackValue = mHero.attackComponent.skillValue;
        mLightCount = upgradeData.lightCount;
        mProbability = upgradeData.probability + upgradeData.upProbability * lv;

        //PVP
        if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
        {
            mAttackValue = (int)(mAttackValue*PvPPredefinedData.Instance.skillAttackReduce);
        }

        #endregion
    }

    public override void Init(Hero hero)
    {
        base.Init(hero);

        mProbTrigger = mTrigger as ProbTrigger;
        if (mProbTrigger != null)
        {
            mProbTrigger.probablility = mProbability;
        }
    }

    public void TriggerCheck()
    {
        mProbTrigger.TriggerCheck();
    }

    public override void Trigger()
    {
        // A fresh chain object is built when none exists or when the stored one's MangerIndex is
        // not -1; otherwise the old one is reset and reused.
        if (_ch == null || ((ILogicObject)_ch).MangerIndex != -1)
            _ch = new _ChainLighting(this);
        else
            _ch.Reset();
        EFCamera.instance.activeSceneManager.AddLogicObject(_ch);
    }

    class _ChainLighting : ValvaTix.AbstractLogicObject
    {
        ChainLighting _sk;
        int _aCount;
        float _t;
        Vector3 _p0;
        HashSet<int> _filter;

        public _ChainLighting(ChainLighting sk)
        {
            _sk = sk;
            _filter = new HashSet<int>();

            Reset();
        }

        public void Reset()
        {
            // Reset restarts the hop count, clears the already-hit set and starts one unit above
            // the hero; the first search uses a 2 unit radius, and later hops use 5.
            _aCount = _sk.mLightCount;
            _filter.Clear();

            _p0 = _sk.mHero.transform.position;
            _p0.y += 1;

            FindNextAndAttack(2f);
        }

        public override int LogicState
        {
            // 0 while hops remain, 1 once the count reaches zero, either because every hop was
            // used or because no target was found.
            get { return _aCount > 0 ? 0 : 1; }
        }

        public override void UpdateLogic()
        {
            if (_aCount == 0)
            {
                return;
            }

            // _t is the countdown that each successful hop sets to 0.3.
            if ((_t -= Time.deltaTime) > 0)
            {
                return;
            }

            FindNextAndAttack(5f);
        }

        void FindNextAndAttack(float range)
        {
            ChainLighting sk = _sk;
            Hero hero = sk.mHero;

            var aAreaAttackTargetList = EFCamera.instance.activeSceneManager.GetAreaAttackTargetList(hero,
           _p0, range);

            EFObject average = null;

            foreach (EFObject target in aAreaAttackTargetList)
            {
                int uid = target.uID;

                if (_filter.Contains(uid))
                {
                    continue;
                }

                // The first target in list order that was not hit before is chosen, and the loop
                // stops after this one hit.
                average = target;

                MessageRouter.instance.SendAttackMessage(sk.mAttackValue, uid, hero.uID, false,
                    hero.objectID);

                _filter.Add(uid);

                break;
            }

            if (average == null)
            {
                // Finding no new target ends the chain at once, even if hops remain.
                _aCount = 0;
                return;
            }
            else
            {
                _aCount -= 1;
            }

            Vector3 p1 = average.transform.position;
            p1.y += 1;

            Transform parent = sk.transform;

            // Line and hit effects are parented under the skill object.
            LineRenderer lrd = ((GameObject)Instantiate(sk.lightObject,
                Vector3.zero,
                Quaternion.identity,
                parent)).GetComponent<LineRenderer>();
            lrd.SetPosition(0, _p0);
            lrd.SetPosition(1, p1);

            Instantiate(sk.hitObject, p1, Quaternion.identity, parent);

            // The hit point becomes the next search centre, so the chain walks from enemy to
            // enemy. Example: lightCount 3 gives hops at cast time and roughly 0.3 and 0.6 seconds
            // later.
            _p0 = p1;
            _t = 0.3f;
        }
    }
}

/*
 * Base component for battle spells. Init binds the spell's template and the upgrade entry for a
 * level, then resets the timer _t and the step counter _st. Subclasses drive their own steps in
 * UpdateLogic. _DelayDestroy counts _t down by frame time on each call; once _t is spent, it
 * reports the spell's magicID to the battle scene manager and destroys the object. FindTargets
 * gathers targets within the template range, and PlayAudio plays clips through an AudioSource on
 * this object, creating one if needed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValvaTix
{
    [DisallowMultipleComponent]
    public abstract class Magic : AbstractLogicBehaviour
    {
        protected TemplePre _preData;
        protected TempleUpgradeData _upgData;
        protected float _t;
        protected int _st;
        
        protected Magic() { }

        internal virtual void Init(TemplePre tp, int level)
        {
            _preData = tp;
            // Levels are 1-based, so level 1 reads upgradeData[0]. A level of 0 would index -1.
            _upgData = tp.upgradeData[level - 1];
            _st = 0;
            _t = 0;
        }

        protected void _DelayDestroy()
        {
            // While _t is still positive, the call only spends frame time and returns.
            if ((_t -= Time.deltaTime) > 0) return;
            
            var bm = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
            if (bm != null)
                bm.SoldierDead((int)_preData.magicID);
            
            Destroy(gameObject);
            // Unity defers Destroy to the end of the frame, so the step counter still advances
            // here.
            _st++;
        }
        
        protected void PlayAudio(AudioClip clip, bool oneShot = true)
        {
            AudioSource a;
            Utility.GetOrCreateComponent(this, out a);
            XCMusicManager.PlaySE(a, clip, oneShot);
        }

        protected IEnumerable<EFObject> FindTargets(List<EFObject> cacheList = null)
        {
            var bm = EFCamera.instance.activeSceneManager as XCHighLimitSceneManger;
            // Returns null, not an empty sequence, when the active manager is not
            // XCHighLimitSceneManger, so callers must check for null.
            if (bm == null) return null;
            
            if (cacheList == null)
                cacheList = new List<EFObject>();
            // Targets within _preData.range of this transform are added to cacheList. Passing in a
            // list reuses it instead of allocating a new one.
            bm.GetMagicAttackTargetList(this, transform.position, _preData.range, cacheList);
            
            return cacheList;
        }

        internal virtual Targets TargetType { get { return Targets.TARGETS_GroundAndAir; } }
		
        internal virtual bool IsFriend { get { return false; } }
    }
}

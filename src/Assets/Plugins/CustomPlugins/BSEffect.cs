using UnityEngine;
using ValvaTix;

/// <summary>
/// Rage spell: every 10 frames adds or refreshes a RageState on the non-hero targets in range.
/// </summary>
public class MagicRage : Magic
{

   
    private System.Collections.Generic.List<EFObject> _targets;
   
    public AudioClip m_Put;
    
    internal override void Init(TemplePre tp, int level)
    {
        base.Init(tp, level);
        PlayAudio(m_Put, true);
    }

    public override void UpdateLogic()
    {
        if ((_t += Time.deltaTime) > 15)
        {
            // 超过持续时间, 直接销毁
            _t = 0;
            _DelayDestroy();
            return;
        }

        if (_st++ % 10 == 0)
        {
            // 每10帧添加一次bs
            if (_targets == null)
                _targets = new System.Collections.Generic.List<EFObject>();

            float atk;
            atk = _upgData.effectValue;

            XCSceneManager scMgr = EFCamera.instance.activeSceneManager;
            foreach (EFAvatar avatar in FindTargets(_targets))
            {
                if (avatar is Hero)
                    continue;
                RageState rs;
                if (Utility.GetOrCreateComponent(avatar, out rs))
                {
                    rs.Init(atk, 2);
                    scMgr.AddLogicObject(rs);
                }
                else
                {
                    rs.Refresh(2);
                }
            }
            _targets.Clear();
        }
    }

    internal override bool IsFriend
    {
        get
        {
            // 狂暴术对未开化奇兽等同道友
            return true;
        }
    }
}

namespace ValvaTix
{
    /// <summary>
    /// 确定目标以狂暴后, 添加该脚本.
    /// 为目标添加攻速,移速增加
    /// </summary>
    public class RageState : AbstractLogicBehaviour
    {
        /// <summary>
        /// 持续时间
        /// </summary>
        private float _t;

        private Renderer[] _rds;
        private System.Collections.Generic.List<Material> _mts;

        private static Shader _sdRage;

        public override void UpdateLogic()
        {
            if (_t <= 0)
                return;

            if ((_t -= Time.deltaTime) > 0)
                return;

            RemEffect(GetComponent<EFAvatar>());
            if (gameObject.activeSelf)
                StartCoroutine(DestroySelf());
        }
        
        internal void Init(float effectValue, float duration)
        {
            AddEffect(GetComponent<EFAvatar>(), effectValue);
            Refresh(duration);
        }
        internal void Refresh(float duration)
        {
            if(_t < duration)
                _t = duration;
        }
        private void AddEffect(EFAvatar obj, float speedScale)
        {
            // 攻速
            var anim = GetAnim();
            anim.SetSpeedScale(speedScale, obj.attackComponent);

            // 移速
            SetMoveSpeed(obj, speedScale);

            // 视觉效果
            var rds = _rds = anim.GetComponentsInChildren<Renderer>();
            var mts = _mts = new System.Collections.Generic.List<Material>();
            var sd = _sdRage;
            if (sd == null)
                _sdRage = sd = Shader.Find("EF/CullOffColorAdd");
            for(int i = 0; i < rds.Length; i++)
            {
                var mList = rds[i].sharedMaterials;
                for(int j = 0; j < mList.Length; j++)
                {
                    var source = mList[j];
                    if (source == null)
                        continue;
                    var dest = SharedMaterialManager.LoadSharedMaterial(source.mainTexture, sd, UpdateMaterial);
                    mts.Add(source);
                    mList[j] = dest;
                }
                rds[i].sharedMaterials = mList;
            }
        }
        private void RemEffect(EFAvatar obj)
        {
            GetAnim().SetSpeedScale(1, obj.attackComponent);
            SetMoveSpeed(obj, 1);
        }
        public override void OnLogicClear()
        {
            if ((UnityEngine.Object)this != null)
            {
                Destroy(this);
            }
        }
        public override int LogicState
        {
            get
            {
                if ((UnityEngine.Object)this == null)
                    return (int)LogicObjectState.Destroyed;
                if (_t <= 0)
                    return (int)LogicObjectState.ReadyToDestroy;
                return (int)LogicObjectState.Normal;
            }
        }

        private AnimControl GetAnim()
        {
            return GetComponent<EFAvatar>().anim;
        }
        private void SetMoveSpeed(EFAvatar obj, float scale)
        {
            var ad = EFUtility.GetAvatarPredefinedData().GetData(obj.objectID);

            if (ad == null)
                return;

            int _level = obj.level - 1;
            AvatarUpgradePredefinedData[] _upgData = ad.upgradeData;

            if (_level < 0 || _level >= _upgData.Length)
                return;

            obj.moveSpeed = _upgData[_level].movementSpeed * scale;
        }

        /// <summary>
        /// 无条件清楚狂暴视觉效果
        /// </summary>
        private void RemVisualEffect(bool destroy)
        {
            if ((UnityEngine.Object)this == null)
                return;

            var rds = _rds;
            var mtl = _mts;
            for (int i = 0, cnt = 0; i < rds.Length; i++)
            {
                var mtls = rds[i].sharedMaterials;
                for (int j = 0; j < mtls.Length; j++)
                {
                    var mat = mtls[j];
                    if (mat == null)
                        continue;
                    mtls[j] = mtl[cnt++];
                    SharedMaterialManager.UnloadSharedMaterial(mat);
                }
                rds[i].sharedMaterials = mtls;
            }
            _mts = null;
            _rds = null;
            if (destroy)
                Destroy(this);
            else
                DestroyImmediate(this);
        }

        private static void UpdateMaterial(Material mat)
        {
            float value = 0.5F * Mathf.Sin(Time.time * 7) + 0.5F;
            Color color = new Color(1, value, 1);
            mat.color = color;
        }

        private void OnDisable()
        {
            if (_rds != null)
                RemVisualEffect(true);
        }

        private System.Collections.IEnumerator DestroySelf()
        {
            yield return new WaitForFixedUpdate();
            if (_t <= 0)
                RemVisualEffect(false);
        }
    }
}

using UnityEngine;
using ValvaTix;

public class MagicTornado : Magic
{
    public AudioClip m_Loop;

	private Transform _tsfThis, _tsfTwist;
    /// <summary>
    /// 旋转角度
    /// </summary>
    private float _theta;
    /// <summary>
    /// 出生点x,z分量
    /// </summary>
    private float _initx, _initz;
    /// <summary>
    /// 已攻击列表
    /// </summary>
    private System.Collections.Generic.Dictionary<int, float> _dAttacked;

    private System.Collections.Generic.List<EFObject> _lAttack;

    private void _MoveAndDamage()
    {
        // 旋转角度
        float theta = _theta, r, x, z;
        r = 0.3f * (theta += 5f * Time.deltaTime / 0.3f / theta);
        x = _initx + r * Mathf.Cos(theta);
        z = _initz + r * Mathf.Sin(theta);
        _tsfThis.position = new Vector3(x, 0, z);

        _theta = theta;

        float curtime, atkinterval;
        curtime = Time.time;
        atkinterval = GameSettingAssets.Instance.TornadoFlyTime;

        MessageRouter router = MessageRouter.instance;
        float ts;
        var list = _lAttack;
        list.Clear();
        foreach (var target in FindTargets(list))
        {
            int tid = target.uID;
            if (_dAttacked.TryGetValue(tid, out ts) && curtime - ts < 5)
                continue;
            _dAttacked[tid] = curtime;
            if (target is EFAvatar)
            {
                router.SendSetStaHitFlyMessage(tid, 0, atkinterval, 0);
            }
            else
            {
                router.SendAttackMessage((int)_upgData.effectValue, tid, 0, true, EFObjectID.TMID_Tornado, 0, 0, 0, false);
            }
        }

        if(theta > 360F * 3 * Mathf.Deg2Rad)
        {
            _t = 1;
            _st++;

			if (_lAttack != null) {
				_lAttack = null;
			}
			if (_dAttacked != null) {
				_dAttacked = null;
			}
            GetComponent<ParticleSystem>().Stop(true);
        }
    }

    public override void UpdateLogic()
    {
        switch (_st)
        {
            case 0:
                _MoveAndDamage();
                break;
            case 1:
                _DelayDestroy();
                break;
        }
    }

    internal override void Init(TemplePre tp, int level)
    {
        base.Init(tp, level);
        _tsfThis = transform;
        _tsfTwist = _tsfThis.Find("Twist");
        Vector3 pos = _tsfThis.position;
        _initx = pos.x;
        _initz = pos.z;
        _theta = 1;
        _dAttacked = new System.Collections.Generic.Dictionary<int, float>();
        _lAttack = new System.Collections.Generic.List<EFObject>();

        PlayAudio(m_Loop, false);
    }

    void Update()
    {
        _tsfTwist.Rotate(0, 0, 180F * Time.deltaTime, Space.Self);
    }
}

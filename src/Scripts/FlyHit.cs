using UnityEngine;
using System;

/// <summary>
/// 被击飞：模型根节点按抛物线飞起再落下，持续指定时间，落地后回调
/// </summary>
public class FlyHit : MonoBehaviour, ILogicObject
{
    public float m_Height = 1.5f;   //击飞最高点

    private AnimControl mAnim;
    private Transform mRoot;
    private Vector3 mRootPos;
    private float mDuration;
    private float mTime;
    private bool mFlying;
    private Action mOnEnd;

    int ILogicObject.MangerIndex { get; set; }

    public int LogicState
    {
        get { return this != null ? 0 : 1; }
    }

    public void StartFly(AnimControl anim, GameObject root, float time, Action onEnd)
    {
        if (mFlying)
        {
            mRoot.localPosition = mRootPos;
        }
        mAnim = anim;
        mRoot = root.transform;
        mRootPos = mRoot.localPosition;
        mDuration = time;
        mTime = 0f;
        mOnEnd = onEnd;
        mFlying = true;
    }

    public void UpdateLogic()
    {
        if (!mFlying)
            return;

        mTime += Time.deltaTime;
        if (mTime >= mDuration)
        {
            mRoot.localPosition = mRootPos;
            mFlying = false;
            if (mAnim != null)
            {
                mAnim.ActionChange(AnimationType.Idle, true);
            }
            if (mOnEnd != null)
            {
                mOnEnd();
            }
            return;
        }

        float k = mTime / mDuration;
        Vector3 pos = mRootPos;
        pos.y += 4f * m_Height * k * (1f - k);
        mRoot.localPosition = pos;
    }

    public void OnLogicClear()
    {
        if (this != null)
        {
            Destroy(this);
        }
    }
}

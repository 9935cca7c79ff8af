using UnityEngine;

/// <summary>
/// 成就获得星星的动画：星星按曲线从很小放大到原尺寸
/// </summary>
public class AchievementStarAnimation : MonoBehaviour
{
    public AnimationCurve m_ZoomCurve = new AnimationCurve(new Keyframe[]
    {
        new Keyframe(0f, 0f),
        new Keyframe(1f, 1f)
    });

    public float m_ZoomDuration = 0.5f;

    Transform mTsf;
    Vector3 mTargetScale;
    float mTime = -1f;

    public void Play()
    {
        if (mTsf == null)
        {
            mTsf = transform;
        }
        if (mTime < 0f)
        {
            mTargetScale = mTsf.localScale;
        }
        mTime = 0f;
        mTsf.localScale = new Vector3(0.01f * mTargetScale.x, 0.01f * mTargetScale.y, mTargetScale.z);
    }

    void Update()
    {
        if (mTime < 0f)
            return;

        mTime += Time.deltaTime;
        if (mTime >= m_ZoomDuration)
        {
            mTsf.localScale = mTargetScale;
            mTime = -1f;
            return;
        }
        float value = Mathf.Max(0.01f, m_ZoomCurve.Evaluate(mTime / m_ZoomDuration));
        mTsf.localScale = new Vector3(value * mTargetScale.x, value * mTargetScale.y, mTargetScale.z);
    }
}

/*
 * Plays the star-earned animation over the battle UI's damage star slots. The star zooms in,
 * shines and fades, each following its own curve and time window. Play starts an animation, or
 * while one is running, records a higher star to play later. Update advances time, tells BattleUI
 * when the zoom ends, and when the whole animation finishes, chains to the next star until the
 * recorded maximum is reached.
 */
using UnityEngine;

public class BattleStarAnimation : MonoBehaviour
{
    public UISprite m_Star;

    public UISprite m_Shine;

    public UISprite m_Shine2;

    public AnimationCurve m_ZoomCurve = new AnimationCurve(new Keyframe[]
    {
		new Keyframe(0f, 0f),
		new Keyframe(1f, 0f)
    });

    public AnimationCurve m_ShineCurve = new AnimationCurve(new Keyframe[]
    {
		new Keyframe(0f, 0f),
		new Keyframe(1f, 0f)
    });

    public AnimationCurve m_FadeCurve = new AnimationCurve(new Keyframe[]
    {
		new Keyframe(0f, 0f),
		new Keyframe(1f, 0f)
    });

    public float m_ZoomDuration;

    public float m_ShineDuration;

    public float m_ShineOffset;

    public float m_FadeDuration;

    public float m_FadeOffset;

    public BattleUI mBattleUI;

    Transform mTsfStar;

    float mTime;

    float mTotalTime;

    Vector3 mTargetStarScale;

    bool mReported;

    /// <summary>
    /// Highest star index requested so far; stars above mPlayStar are played in turn, one after
    /// another.
    /// </summary>
    int mMaxStar;

    /// <summary>
    /// Index of the star last played; Init resets it to -1, and lower or equal indexes are not
    /// played again.
    /// </summary>
    int mPlayStar;

    public void Init()
    {
        mPlayStar = -1;
        mMaxStar = -1;
        gameObject.SetActive(false);
        mTime = 0f;
    }

    /// <summary>
    /// Returns whether the request was accepted. While busy (mTime above 0), it only raises
    /// mMaxStar. For example, while star 0 is playing, Play(2) queues the work so that stars 1 and
    /// 2 play next.
    /// </summary>
    public bool Play(int whichStar)
    {
        if (mTime > 0f)
        {
            if (whichStar > mMaxStar)
            {
                mMaxStar = whichStar;
                return true;
            }
            return false;
        }
        else
        {
            if (whichStar <= mPlayStar)
            {
                return false;
            }
            if (whichStar > mMaxStar)
            {
                mMaxStar = whichStar;
            }
            var c_Pos2 = mBattleUI.m_OverallDamageStars[whichStar].transform;
            gameObject.SetActive(true);
            mTsfStar = m_Star.transform;
            mTsfStar.localScale = new Vector3(0.01f, 0.01f, 1f);
            m_Shine.alpha = 0f;
            m_Shine2.alpha = 0f;
            mTargetStarScale = c_Pos2.localScale;
            transform.localPosition = c_Pos2.localPosition;
            // A small positive start time marks the animation as running for the busy check above.
            mTime = 0.001f;
            mReported = false;
            mPlayStar = whichStar;
            // Total length is the latest end point among the zoom, shine and fade windows.
            mTotalTime = Mathf.Max(new float[]
            {
                m_ZoomDuration,
                m_ShineDuration + m_ShineOffset,
                m_FadeDuration + m_FadeOffset
            });
            return true;
        }
    }

    void Update()
    {
        mTime += Time.deltaTime;
        if (mTime <= m_ZoomDuration)
        {
            float c_Value = m_ZoomCurve.Evaluate(Mathf.Clamp01(mTime / m_ZoomDuration));
            // Keeps the scale off exactly zero, matching the 0.01 start scale set in Play.
            if (c_Value == 0f)
            {
                c_Value = 0.01f;
            }
            mTsfStar.localScale = new Vector3(c_Value * mTargetStarScale.x, c_Value * mTargetStarScale.y, 1f);
        }
        else if (!mReported)
        {
            mReported = true;
            mBattleUI.StarAnimationEnd(mPlayStar);
        }
        if (mTime >= m_ShineOffset && mTime <= m_ShineOffset + m_ShineDuration)
        {
            float c_Value = m_ShineCurve.Evaluate(Mathf.Clamp01((mTime - m_ShineOffset) / m_ShineDuration));
            m_Shine.alpha = c_Value;
            m_Shine2.alpha = c_Value;
            m_Star.brightness = c_Value;
        }
        if (mTime >= m_FadeOffset && mTime <= m_FadeOffset + m_FadeDuration)
        {
            float c_Value = m_FadeCurve.Evaluate(Mathf.Clamp01((mTime - m_FadeOffset) / m_FadeDuration));
            m_Star.alpha = c_Value;
        }
        // Resetting mTime to zero makes the next Play start instead of queuing, whether it is
        // called here or from outside.
        if (mTotalTime <= mTime)
        {
            mTime = 0f;
            if (mMaxStar > mPlayStar)
            {
                Play(mPlayStar + 1);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}

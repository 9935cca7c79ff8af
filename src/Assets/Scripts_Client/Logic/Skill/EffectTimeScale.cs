using UnityEngine;

/// <summary>
/// 按指定时长播放特效：粒子的播放速度按特效原始时长与指定时长之比缩放，时间到后停止
/// </summary>
public class EffectTimeScale : MonoBehaviour
{
    public float m_Length = 1f;     //特效原始时长(秒)

    private float mRemain;
    private bool mPlaying;

    public void Play(float duration)
    {
        float scale = duration > 0f ? m_Length / duration : 1f;
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.playbackSpeed = scale;
            ps.Play();
        }
        mRemain = duration;
        mPlaying = true;
    }

    void Update()
    {
        if (!mPlaying)
            return;

        mRemain -= Time.deltaTime;
        if (mRemain > 0f)
            return;

        mPlaying = false;
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Stop();
        }
    }
}

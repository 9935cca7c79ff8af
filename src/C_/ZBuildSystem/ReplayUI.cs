using UnityEngine;
using ValvaTix.Replay;

/// <summary>
/// 回放界面：摧毁度、星级和剩余时间，回放结束后显示结束按钮
/// </summary>
public class ReplayUI : MonoBehaviour, IReplayerCallback
{
    public UILabel m_OverallDamagePercent;
    public UISprite[] m_OverallDamageStars;
    public UILabel m_RemainTime;
    public GameObject m_ReplayEndElements;

    public void OnReplayStart()
    {
        m_OverallDamagePercent.text = "0%";
        for (int i = 0; i != m_OverallDamageStars.Length; ++i)
        {
            m_OverallDamageStars[i].grayScale = 1f;
        }
        m_RemainTime.text = string.Empty;
        m_ReplayEndElements.SetActive(false);
    }

    public void OnReplayUpdate(int remainSeconds)
    {
        m_RemainTime.text = EFUtility.ConvertToString(Mathf.Max(0, remainSeconds));
    }

    public void OnReplayEnd()
    {
        m_ReplayEndElements.SetActive(true);
    }

    public void UpdateOverallDamagePercent(int percent)
    {
        m_OverallDamagePercent.text = percent + "%";
    }

    public void UpdateOverallDamageStars(int count)
    {
        for (int i = 0, imax = Mathf.Min(m_OverallDamageStars.Length, count); i < imax; ++i)
        {
            m_OverallDamageStars[i].grayScale = 0f;
        }
    }
}

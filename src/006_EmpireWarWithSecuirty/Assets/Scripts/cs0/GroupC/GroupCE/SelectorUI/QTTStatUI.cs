/*
 * Writes a team's totals into labels: army and magic pop against the TrainInfo capacities, food
 * and ruby cost, and the longer of the two training durations, rounded. For example, durations of
 * 95.6 and 30 show 96, formatted.
 */
using UnityEngine;

public class QTTStatUI : MonoBehaviour
{
    public UILabel m_ArmyPop;
    public UILabel m_MagicPop;
    public UILabel m_FoodCount;
    public UILabel m_RubyCount;
    [CustomAttributes.Tooltip("最大训练时间")]
    public UILabel m_MaxDur;

    internal void Refresh(QuickTrain.Team team)
    {
        m_ArmyPop.text = team.m_ArmyPop + "/" + TrainInfo.VolArmy;
        m_MagicPop.text = team.m_MagicPop + "/" + TrainInfo.VolMagic;
        m_FoodCount.text = team.m_FoodCount.ToString();
        m_RubyCount.text = team.m_RubyCount.ToString();
        float maxd = Mathf.Max(team.m_ArmyDur, team.m_MagicDur);
        m_MaxDur.text = EFUtility.ConvertToStringShort(Mathf.RoundToInt(maxd));
    }
}

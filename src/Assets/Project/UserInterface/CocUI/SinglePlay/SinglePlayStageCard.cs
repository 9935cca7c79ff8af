/*
 * Shows one stage card in the stage list, in either an unlocked form with stars and title or a
 * locked form with a hint. Init decides which form to show and reports whether the stage is
 * unlocked. A click forwards the stage index to BattleChooseUI.
 */
using UnityEngine;

public class SinglePlayStageCard : MonoBehaviour
{
    public UISprite m_IconCastle;

    public GameObject m_UnlockObject;

    public GameObject m_LockObject;

    public UISprite[] m_Stars;

    public UILabel m_Title;

    public UILabel m_LockTip;

    int _stageIndex;

    /// <summary>
    /// Returns true only when the town center level meets the Normal requirement and the stage is
    /// the first one or the previous stage has a Normal star.
    /// </summary>
    public bool Init(int index, SinglePlayData.Stage[] stages, int tclv)
    {
        _stageIndex = index;
        var c_Stage = stages[index];
        bool z_unlock = tclv >= (int)c_Stage.Normal.TownCenter;
        if (z_unlock)
        {
            if (index == 0 || stages[index - 1].Normal.Star > 0)
            {
                m_UnlockObject.SetActive(true);
                m_LockObject.SetActive(false);
                m_Title.text = COCLocalization.L.GetString("SSN_" + index.ToString());
                int ns = c_Stage.Normal.Star;
                int hs = c_Stage.Hard.Star;
                // Colors the star sprites from left to right: hs stars in the Hard color, then up
                // to ns in the Normal color, and the rest cleared. For example, ns 3 and hs 1
                // gives one Hard star and two Normal stars.
                for (int i = 0; i < hs; i++)
                {
                    m_Stars[i].color = new Color(1f, 0.475f, 0f);
                }
                for (int i = hs; i < ns; i++)
                {
                    m_Stars[i].color = new Color(1f, 0.847f, 0f);
                }
                for (int i = ns; i < m_Stars.Length; i++)
                {
                    m_Stars[i].color = Color.clear;
                }
                _UpdateCastle((hs > 0) ? "gonghui_02" : "gonghui_01", true);
                return true;
            }
        }
        m_UnlockObject.SetActive(false);
        m_LockObject.SetActive(true);
        // When the town center level is high enough, the card is locked only by the previous
        // stage, so the hint asks the player to finish it; otherwise the hint gives the required
        // level.
        m_LockTip.text = (z_unlock ? COCLocalization.L.IBT_FINISHLAST : string.Format(COCLocalization.L.GetString("IBT_UNLOCKTIP"), (int)c_Stage.Normal.TownCenter));
        _UpdateCastle("gonghui_01", false);
        return false;
    }

    void OnClick()
    {
        BattleChooseUI.instance.SendMessage("OnStageClick", _stageIndex);
    }

    /// <summary>
    /// Sets the castle sprite and scales it, and turns it 90 degrees when the atlas stores that
    /// sprite rotated. It tints the sprite grey when the stage is locked.
    /// </summary>
    void _UpdateCastle(string name, bool unlocked)
    {
        m_IconCastle.spriteName = name;
        Utility.MakePixelPerfectAndScale(m_IconCastle, 0.48f);
        m_IconCastle.cachedTransform.localRotation = (m_IconCastle.GetAtlasSprite().rotated ? Quaternion.Euler(0f, 0f, 90f) : Quaternion.identity);
        m_IconCastle.color = (unlocked ? Color.white : Color.gray);
    }
}

/*
 * A summary row for one saved team slot. Refresh rebuilds its unit cards and stat panel, or shows
 * the create label when the slot is empty, and RefreshTrainButton decides whether training is
 * possible. The result is kept in _trainErr, which OnTrain reads to either pop the reason or ask
 * QuickTrainUI to train slot _index. Rows with more than seven units get a clipped, horizontally
 * draggable panel on the cards root, which is torn down again when the row shrinks.
 */
using System.Collections.Generic;
using UnityEngine;

public class QTTUI : MonoBehaviour
{
    public Transform m_UnitCardsRoot;
    public UILabel m_LblEditOrCreate;
    [CustomAttributes.Tooltip("训练按钮")]
    public UIButtonEx2 m_BtnTrain;
    private QuickTrainUI _qt;
    private QTTStatUI _stat;
    private UIDraggablePanel _dp;
    private int _index;
    /// <summary>
    /// _trainErr is null when training may proceed, empty for an empty team, and otherwise holds
    /// the message to show.
    /// </summary>
    private string _trainErr;

    internal void Init(QuickTrainUI qt, int i)
    {
        _qt = qt;
        _index = i;
    }

    internal void Refresh(QuickTrain.Team team)
    {
        Utility.ClearChildren(m_UnitCardsRoot);
        if (team == null)
        {
            if (_stat != null)
            {
                Destroy(_stat.gameObject);
                _stat = null;
            }
            _TryRemoveDp();
            m_LblEditOrCreate.text = COCLocalization.L.ITT_Create;
            return;
        }
        if (_stat == null)
        {
            _stat = CocUIUtility.CreateInstance<QTTStatUI>(_qt.m_PfStat, transform, new Vector3(-390, 42, 0));
        }
        _stat.Refresh(team);
        m_LblEditOrCreate.text = COCLocalization.L.IET_EDIT;
        Dictionary<EFObjectID, int> dict = team.m_Groups;
        EFObjectID[] ids = team.GetSortedIds();
        // More than seven cards need scrolling. The first card sits at -285 and each next one is
        // 83 further right, so an eighth lands at 296.
        bool robust = ids.Length > 7;
        if (robust)
        {
            _TryUpdateDp();
        }
        else
        {
            _TryRemoveDp();
        }
        m_UnitCardsRoot.localPosition = new Vector3(-80f, -18f, -3f);
        float px = -285;
        foreach (var id in ids)
        {
            GroupCardC card = CocUIUtility.CreateInstance<GroupCardC>(_qt.m_PfCardC,
                                                                      m_UnitCardsRoot,
                                                                      new Vector3(px, 0f, 0f));
            card.Init(id, 76f, dict[id]);
            if (robust)
            {
                CocUIUtility.SetDraggablePanel(card, _dp);
            }
            px += 83;
        }
    }

    internal void RefreshTrainButton(QuickTrain.Team team,
                                     int ap_left,
                                     int mp_left,
                                     int food,
                                     int ruby)
    {
        if (team == null || team.m_Groups.Count == 0)
        {
            _trainErr = string.Empty;
        }
        else
        {
            // The checks run in order and the first shortage wins, so a team short on both army
            // room and food reports the army tip.
            if (team.m_ArmyPop > ap_left)
            {
                _trainErr = COCLocalization.L.ITT_FullTrainingArmyTips;
            }
            else if (team.m_MagicPop > mp_left)
            {
                _trainErr = COCLocalization.L.ITT_FullTrainingMagicTips;
            }
            else if (team.m_FoodCount > food)
            {
                _trainErr = COCLocalization.L.HM_FoodNotEnough;
            }
            else if (team.m_RubyCount > ruby)
            {
                _trainErr = COCLocalization.L.WM_RedNotEnough;
            }
            else
            {
                _trainErr = null;
                m_BtnTrain.Enable();
                return;
            }
        }
        m_BtnTrain.Disable();
    }

    private void OnTrain()
    {
        if (_trainErr != null)
        {
            PopupTips.Push(_trainErr, Color.red);
        }
        else
        {
            _qt.OnTrain(_index);
        }
    }

    private void OnEdit()
    {
        _qt.OnEdit(_index);
    }

    private void _TryRemoveDp()
    {
        if (_dp == null)
        {
            return;
        }
        // Destroy is deferred to the end of the frame, so _dp.panel can still be read after
        // Destroy(_dp).
        Destroy(_dp.GetComponent<SpringPanel>());
        Destroy(_dp);
        Destroy(_dp.panel);
        _dp = null;
    }

    private void _TryUpdateDp()
    {
        UIPanel panel;
        if (_dp == null)
        {
            GameObject go = m_UnitCardsRoot.gameObject;
            panel = go.AddComponent<UIPanel>();
            panel.clipping = UIDrawCall.Clipping.SoftClip;
            panel.clipSoftness = new Vector2(1, 1);
            UIDraggablePanel dp = go.AddComponent<UIDraggablePanel>();
            // A zero y scale limits dragging to the horizontal axis.
            dp.scale = new Vector3(1f, 0, 0);
            _dp = dp;
        }
        else
        {
            panel = _dp.panel;
        }
        // The clip window is reset on every refresh, 650 by 90, centred on the cards root.
        panel.clipRange = new Vector4(0, 0, 650, 90);
    }
}

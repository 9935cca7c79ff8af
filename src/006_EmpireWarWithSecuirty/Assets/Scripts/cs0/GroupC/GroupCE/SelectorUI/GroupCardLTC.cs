/*
 * A selector card for one unit type that shows level and resource cost; tapping or holding it adds
 * that unit to the edited team through QuickTrainUI.OnAdd. Refresh greys the card and blocks its
 * button when the unit's pop exceeds the room left. A press on a blocked card shows the
 * no-more-space tip instead.
 */
using UnityEngine;

public class GroupCardLTC : GroupCard
{
    public UILabel m_Level;
    public UILabel m_ResCount;
    public UISprite m_ResType;
    private QuickTrain.UnitInfo _info;
    private UIDisabled2 _d;
    private ContinuesButton _cb;
    private QuickTrainUI _qt;

    internal void Init(EFObjectID id,
                       float iconSize,
                       int level,
                       QuickTrain.UnitInfo info,
                       QuickTrainUI qt,
                       UIDraggablePanel dp)
    {
        Init(id, info.icon, iconSize);
        m_Level.text = level.ToString();
        Utility.SetSpriteNameMaxSize(m_ResType, CocUIUtility.ConvertResourceType2Constant(info.resType), 23f, false);
        string count = info.resCount.ToString();
        // The NGUI colour tag shows a sale price in green.
        m_ResCount.text = info.sale ? "[00FF00]" + count : count;
        _info = info;
        _qt = qt;
        CocUIUtility.SetDraggablePanel(_cb, dp);
        if (_d == null)
        {
            _d = GetComponent<UIDisabled2>();
        }
    }
    internal void Refresh(int rp)
    {
        // Both flags get the same value: with pop 5 and rp 3 the card is disabled, and with rp 5
        // it is not.
        _cb.IsDisabled = _d.IsDisabled = _info.pop > rp;
    }

    private void OnInfoClick()
    {
        ArmyUI.ShowUnitInfo(this, _info.id);
    }

    internal QuickTrain.UnitInfo Info
    {
        get
        {
            return _info;
        }
    }

    private void Awake()
    {
        if (_cb == null)
        {
            _cb = ContinuesButton.FindAndInit(transform, new System.Action<bool>(Trigger));
        }
    }

    private void OnDestroy()
    {
        _cb = ContinuesButton.Final(_cb, new System.Action<bool>(Trigger));
    }

    private void Trigger(bool success)
    {
        if (success)
        {
            _qt.OnAdd(_info);
        }
        else
        {
            PopupTips.Push(COCLocalization.L.ITT_NOMORESPACE, Color.red);
        }
    }
}

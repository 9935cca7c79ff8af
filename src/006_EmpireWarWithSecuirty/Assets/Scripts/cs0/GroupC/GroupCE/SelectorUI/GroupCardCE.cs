/*
 * A card in the editor's team row. A tap or hold on its ContinuesButton removes one unit through
 * QTTEUI.OnRemove, which may then update or destroy this card.
 */
using UnityEngine;

public class GroupCardCE : GroupCardC
{
    private QuickTrain.UnitInfo _info;
    private QTTEUI _mgr;
    private ContinuesButton _cb;

    internal void Init(EFObjectID id,
                       float iconSize,
                       int count,
                       QuickTrain.UnitInfo info,
                       QTTEUI mgr,
                       UIDraggablePanel dp)
    {
        Init(id, info.icon, iconSize);
        SetCount(count);
        _info = info;
        _mgr = mgr;
        // _cb is set in Awake, so Init expects Awake to have run.
        CocUIUtility.SetDraggablePanel(_cb, dp);
    }

    internal void SetCount(int count)
    {
        m_Count.text = count.ToString();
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
        // A new delegate to the same method compares equal, so this removes the handler that Awake
        // added.
        _cb = ContinuesButton.Final(_cb, new System.Action<bool>(Trigger));
    }

    private void Trigger(bool success)
    {
        if (success)
        {
            _mgr.OnRemove(_info);
        }
    }
}

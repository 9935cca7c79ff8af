/*
 * Keeps a row of removable cards for the team being edited, one GroupCardCE per unit id, stored in
 * _dictCards and laid out left to right at x = -359 + 83 × index. Refresh rebuilds the row from a
 * team. Add and OnRemove patch it after QuickTrainUI has changed the working team, by creating,
 * recounting, destroying or shifting cards so they stay 83 apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class QTTEUI : MonoBehaviour
{
    private QuickTrainUI _qt;
    private UIDraggablePanel _dp;
    private Dictionary<EFObjectID, GroupCardCE> _dictCards = new Dictionary<EFObjectID, GroupCardCE>();

    internal void Init(QuickTrainUI qt)
    {
        _qt = qt;
        _dp = transform.Find("Cards").GetComponent<UIDraggablePanel>();
    }

    internal void Refresh(QuickTrain.Team team, Dictionary<EFObjectID, QuickTrain.UnitInfo> infos)
    {
        UIDraggablePanel dp = _dp;
        Transform root = dp.transform;
        Clear();
        if (team == null)
        {
            return;
        }
        Dictionary<EFObjectID, int> groups = team.m_Groups;
        EFObjectID[] ids = team.GetSortedIds();
        float px = -359;
        foreach (var id in ids)
        {
            GroupCardCE card = CocUIUtility.CreateInstance<GroupCardCE>(_qt.m_PfCardCE, root, new Vector3(px, 0f, 0f));
            card.Init(id, 72f, groups[id], infos[id], this, dp);
            _dictCards[id] = card;
            px += 83;
        }
    }

    internal void Clear()
    {
        Utility.ClearChildren(_dp.transform);
        _dictCards.Clear();
    }

    internal void OnRemove(QuickTrain.UnitInfo info)
    {
        int count = _qt.OnRemove(info);
        if (count == -1)
        {
            return;
        }
        GroupCardCE card;
        EFObjectID id = info.id;
        Dictionary<EFObjectID, GroupCardCE> dict = _dictCards;
        if (!dict.TryGetValue(id, out card))
        {
            return;
        }
        // A count of 0 removes the card and slides every card whose id compares greater 83 units
        // left to close the gap.
        if (count == 0)
        {
            dict.Remove(id);
            Destroy(card.gameObject);
            Vector3 disp = new Vector3(-83f, 0, 0);
            foreach (var kv in dict)
            {
                if (kv.Key > id)
                {
                    kv.Value.transform.localPosition += disp;
                }
            }
        }
        card.SetCount(count);
    }

    internal void Add(QuickTrain.Team team, QuickTrain.UnitInfo info)
    {
        GroupCardCE card;
        EFObjectID id = info.id;
        Dictionary<EFObjectID, int> groups = team.m_Groups;
        Dictionary<EFObjectID, GroupCardCE> cards = _dictCards;
        if (!cards.TryGetValue(id, out card))
        {
            EFObjectID[] ids = team.GetSortedIds();
            int i = System.Array.IndexOf(ids, id);
            if (i < 0)
            {
                return;
            }
            float x;
            // For example, index 2 lands at -359 + 166 = -193, and the loop moves later cards to
            // -110, -27 and so on. Every later id must already have a card, or the lookup throws.
            _dictCards[id] = card = CocUIUtility.CreateInstance<GroupCardCE>(_qt.m_PfCardCE, _dp.transform, new Vector3(x = -359f + i * 83, 0f, 0f));
            card.Init(id, 72f, groups[id], info, this, _dp);
            for (++i; i < ids.Length; ++i)
            {
                cards[ids[i]].transform.localPosition = new Vector3(x += 83, 0, 0);
            }
        }
        else
        {
            // An existing card only needs its label updated from the team's new count.
            card.SetCount(groups[id]);
        }
    }
}

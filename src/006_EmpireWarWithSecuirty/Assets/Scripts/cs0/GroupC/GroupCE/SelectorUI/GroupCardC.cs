/*
 * A unit card that also shows a count, written as "x3" for 3.
 */
using UnityEngine;

public class GroupCardC : GroupCard
{
    public UILabel m_Count;

    public void Init(EFObjectID id, float iconSize, int count)
    {
        Init(id, iconSize);
        m_Count.text = "x" + count;
    }
}

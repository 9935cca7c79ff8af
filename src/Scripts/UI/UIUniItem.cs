/*
 * Shows an item icon with a count or text label. Create builds it under a parent. Each Setup
 * overload finds a sprite name from a resource type, an item code or a task reward and returns the
 * same instance, so calls can be chained.
 */
using UnityEngine;

/// <summary>
/// 统一显示物品图标的控件。
/// </summary>
public class UIUniItem : MonoBehaviour
{
    [SerializeField] UISprite m_icon;
    [SerializeField] UILabel m_count;

    public static UIUniItem Create(Transform root)
    {
        return CocUIUtility.CreateUI<UIUniItem>("UIUniItem", root);
    }

    void _Setup(string name, string desc)
    {
        Utility.SetSpriteName(m_icon, name);
        m_count.text = desc;
    }
    void _Setup(string name, int count)
    {
        Utility.SetSpriteName(m_icon, name);
        // A count of 3 shows "x3". Zero or a negative count leaves the label empty.
        m_count.text = count > 0 ? "x" + count.ToString() : string.Empty;
    }

    public UIUniItem Setup(Resource res, int count)
    {
        _Setup(CocUIUtility.ConvertResourceType2Constant(res), count);
        return this;
    }

    public UIUniItem Setup(string item_code, int count)
    {
        // Looks up the item's config by code and uses its sprite name for the icon.
        ItemConfig itCnf = ItemAssets.Instance.getItemConfig(item_code);
        _Setup(itCnf.sprite, count);
        return this;
    }

    public UIUniItem Setup(string item_code, string desc)
    {
        ItemConfig itCnf = ItemAssets.Instance.getItemConfig(item_code);
        _Setup(itCnf.sprite, desc);
        return this;
    }

    public UIUniItem Setup(PredefTasks.ItemReward item)
    {
        return Setup(item.m_Code, item.m_Count);
    }

    public UIUniItem SetDepth(int depth)
    {
        // Icon and label get the same depth.
        m_icon.depth = depth;
        m_count.depth = depth;
        return this;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 给其他玩家赠送礼物：可赠送的商品见ItemAssets.cnf_item_Sendable
/// </summary>
public class SendGiftUI : CocUIBase
{
    public UILabel m_TargetName;
    public UILabel m_Gem;
    public UIEventListener[] m_Gifts;    // 与cnf_item_Sendable一一对应的礼物按钮

    private string mTargetID;

    private static SendGiftUI _instance = null;
    public static SendGiftUI instance
    {
        get
        {
            if (null == _instance)
            {
                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }
                _instance = CocUIUtility.CreateUI<SendGiftUI>();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void Init(string id, string name)
    {
        Open(true);
        mTargetID = id;
        m_TargetName.text = name;

        List<EFObjectID> sendable = ItemAssets.Instance.cnf_item_Sendable;
        for (int i = 0; i < m_Gifts.Length; ++i)
        {
            m_Gifts[i].gameObject.SetActive(i < sendable.Count);
            m_Gifts[i].onClick = OnGiftClick;
        }
        RefreshGem();
    }

    public void RefreshGem()
    {
        m_Gem.text = XCPlayerManager.instance.Player.GetGem().ToString();
    }

    void OnGiftClick(GameObject go)
    {
        int index = System.Array.IndexOf(m_Gifts, go.GetComponent<UIEventListener>());
        EFGlobal.instance.SendSendGiftEvent(mTargetID, ItemAssets.Instance.cnf_item_Sendable[index]);
    }

    void OnCloseClick()
    {
        Close();
    }
}

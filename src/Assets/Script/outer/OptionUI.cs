using UnityEngine;

/// <summary>
/// 设置界面（含礼品码）
/// </summary>
public class OptionUI : CocUIBase
{
    public GiftCodeUI mGiftCodeUI;

    private static OptionUI _instance = null;
    public static OptionUI instance
    {
        get
        {
            if (null == _instance)
            {
                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }
                _instance = CocUIUtility.CreateUI<OptionUI>();
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void Display()
    {
        Open(true);
    }
}

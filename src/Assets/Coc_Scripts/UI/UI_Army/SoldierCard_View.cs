/*
 * Fills one army card. Soldier and castle cards show the avatar icon, and spell cards show the
 * temple icon instead. Every card also shows its count, level and a background chosen by card
 * type. GetObjectId returns the id stored by Init, so Init must run first.
 */
using UnityEngine;

public class SoldierCard_View : MonoBehaviour
{
    public enum CardType
    {
        Solider = 0,//士兵
        Spell = 1,//法术
        Castle = 2  //英雄
    }

    public UILabel m_Count;
    public UILabel m_Level;
    public UISprite m_Icon;
    public UISprite m_IconMagic;//法术图片
    public UISprite m_Background;

    private EFObjectID mId;

    public string[] backSprName;

    /// <summary>
    /// The background is picked by the enum's numeric value, so backSprName needs at least three
    /// entries in CardType order: Solider at 0, Spell at 1 and Castle at 2. A card type outside
    /// these three branches still sets count, level and background but leaves both icons as they
    /// were.
    /// </summary>
    public void Init(EFObjectID id, int count, int level, CardType mType)
    {
        mId = id;
        if (mType == CardType.Solider || mType == CardType.Castle)
        {
            m_Icon.spriteName = EFUtility.GetAvatarPredefinedData().GetData(mId).name;
            m_Icon.MakePixelPerfect();
            m_Icon.transform.localScale = m_Icon.transform.localScale * 0.85f;
            m_Icon.gameObject.SetActive(true);
            m_IconMagic.gameObject.SetActive(false);
        }
        else if (mType == CardType.Spell)
        {
            m_IconMagic.spriteName = EFUtility.GetTemplePreData().GetData(mId).iconName;
            m_IconMagic.MakePixelPerfect();
            m_IconMagic.transform.localScale = m_IconMagic.transform.localScale * 1f;
            m_Icon.gameObject.SetActive(false);
            m_IconMagic.gameObject.SetActive(true);
        }
        
        m_Count.text = "x" + count.ToString();
        m_Level.text = level.ToString();

        m_Background.spriteName = backSprName[(int)mType];
    }

    public EFObjectID GetObjectId()
    {
        return mId;
    }

}

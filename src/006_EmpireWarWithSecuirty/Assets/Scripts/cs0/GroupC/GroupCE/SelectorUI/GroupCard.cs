/*
 * Fills a unit card, where the background and icon depend on whether the id is above 800. For
 * example, 801 gets the purple background and temple data, while 800 gets the blue one and avatar
 * data.
 */
using UnityEngine;

public class GroupCard : MonoBehaviour
{
    public UISprite m_Icon;
    public UISprite m_Background;

    public void Init(EFObjectID id, float iconSize)
    {
        IArmyBasePredata data;
        if ((int)id > 800)
        {
            Utility.SetSpriteName(m_Background, "V2-ProgressPurple");
            data = EFUtility.GetTemplePreData().GetData(id);
        }
        else
        {
            Utility.SetSpriteName(m_Background, "V2-ProgressBlue");
            data = EFUtility.GetAvatarPredefinedData().GetData(id);
        }
        if (data != null)
        {
            Utility.SetSpriteNameMaxSize(m_Icon, data.iconName, iconSize, false);
        }
        else
        {
            // When there is no data for the id, the card falls back to the unknown icon.
            Utility.SetSpriteNameMaxSize(m_Icon, "V2-Unknow", iconSize, false);
        }
    }

    public void Init(EFObjectID id, string iconName, float iconSize)
    {
        // The same background rule applies, but the caller supplies the icon name.
        Utility.SetSpriteName(m_Background, (int)id > 800 ? "V2-ProgressPurple" : "V2-ProgressBlue");
        Utility.SetSpriteNameMaxSize(m_Icon, iconName, iconSize, false);
    }
}

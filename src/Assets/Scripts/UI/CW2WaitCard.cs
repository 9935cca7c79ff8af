/*
 * Draws one waiting player in city war: level, logo, force icon, a background tinted by force, a
 * selection marker on the local player's own entry and a health bar. Clicking selects the player
 * in the city-war root.
 */
using UnityEngine;

public class CW2WaitCard : MonoBehaviour
{
    public UILabel lblLevel;
    public UISprite sprLogo;
    public UISprite sprForceIcon;

    public UISprite sprBG;
    public UISprite sprSelect;
    public UISprite hpBar;

    public BattleWaitData mData;

    public Color force1Color = Color.white;
    public Color force2Color = Color.white;
    public Color force3Color = Color.white;
    public Color forceNpcColor = Color.white;

    public Color HpColor1 = Color.white;
    public Color HpColor2 = Color.white;
    public Color HpColor3 = Color.white;

    public void Init(BattleWaitData data, int cityID)
    {
        mData = data;

        lblLevel.text = EFUtility.PlayerExp2Level(data.exp).ToString();
        sprLogo.spriteName = LogoData.Instance.GetLogoData(data.logoID).spriteIcon;
        sprLogo.MakePixelPerfect();
        sprForceIcon.spriteName = EFUtility.GetForceIcon(data.forceID);

        sprSelect.gameObject.SetActive(false);
        if (mData.uid == XCPlayerManager.instance.Player.GUID)
        {
            sprSelect.gameObject.SetActive(true);
        }

        // Each of the three known forces gets its own colour; any other force id uses the NPC
        // colour.
        if (data.forceID == EFObjectID.FCID_ONE)
        {
            sprBG.color = force1Color;
        }
        else if (data.forceID == EFObjectID.FCID_TWO)
        {
            sprBG.color = force2Color;
        }
        else if (data.forceID == EFObjectID.FCID_THREE)
        {
            sprBG.color = force3Color;
        }
        else
        {
            sprBG.color = forceNpcColor;
        }

        UpdateHp((int)data.HP);
    }

    public void UpdateHp(float hp)
    {
        // HP is read on a 0 to 10000 scale; e.g. 5000 gives fill 0.5, coloured HpColor2. Above 0.7
        // uses HpColor1, and 0.3 or less uses HpColor3.
        hpBar.fillAmount = hp / (float)10000;

        if (hpBar.fillAmount > 0.7f)
        {
            hpBar.color = HpColor1;
        }
        else if (hpBar.fillAmount > 0.3f)
        {
            hpBar.color = HpColor2;
        }
        else
        {
            hpBar.color = HpColor3;
        }
    }

    void OnInfoClick()
    {
        BattleChooseUI.instance.m_CityWar2Root.SelectPlayer(mData);
    }
}

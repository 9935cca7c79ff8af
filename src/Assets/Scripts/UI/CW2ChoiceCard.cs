/*
 * Shows one waiting player in a city-war list with an attack button, and forwards an attack on
 * that player to the city-war root along with the city id given to Init.
 */
using UnityEngine;

public class CW2ChoiceCard : MonoBehaviour
{
    public UILabelEx lblName;
    public UILabel lblLevel;
    public UISprite sprLogo;
    public UILabelEx lblForceName;
    public UISprite sprForceIcon;
    public UIScrollBar HpBar;
    public UISprite sprStatus;
    public GameObject btnAttack;
    public GameObject lblInBattle;

    BattleWaitData mData;

    int mCityID;

    public void Init(BattleWaitData data, int cityID)
    {
        mData = data;
        mCityID = cityID;

        lblName.text = data.name;
        lblLevel.text = EFUtility.PlayerExp2Level(data.exp).ToString();
        sprLogo.spriteName = LogoData.Instance.GetLogoData(data.logoID).spriteIcon;
        lblForceName.text = EFUtility.GetForceName(data.forceID);
        sprForceIcon.spriteName = EFUtility.GetForceIcon(data.forceID);
        // Status 0 means the player can be attacked and shows the button; any other status hides
        // it and shows the in-battle label with a different status sprite.
        if (data.status == 0)
        {
            btnAttack.gameObject.SetActive(true);
            lblInBattle.gameObject.SetActive(false);
            sprStatus.spriteName = "SpeedUp";
        }
        else
        {
            btnAttack.gameObject.SetActive(false);
            lblInBattle.gameObject.SetActive(true);
            sprStatus.spriteName = "V2-Train";
        }
    }

    void CW2ClickAttack()
    {
        // Uses the city id and player uid stored by Init, so Init must have run first.
        BattleChooseUI.instance.m_CityWar2Root.BeginAttack(mCityID, mData.uid);
    }

}

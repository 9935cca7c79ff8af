/*
 * Marks one city-war fight as the local player's when either side's uid equals the player's GUID,
 * and on click selects that fight in the city-war root.
 */
using UnityEngine;

public class CW2FightCard : MonoBehaviour
{
    BattleFightData mData;

    public GameObject sprMy;
    public GameObject sprOther;

    public void Init(BattleFightData data, int cityID)
    {
        mData = data;

        if (mData.uid == XCPlayerManager.instance.Player.GUID || mData.eUid == XCPlayerManager.instance.Player.GUID)
        {
            sprOther.gameObject.SetActive(false);
            sprMy.gameObject.SetActive(true);
        }
        else
        {
            sprOther.gameObject.SetActive(true);
            sprMy.gameObject.SetActive(false);
        }
    }

    void OnInfoClick()
    {
        BattleChooseUI.instance.m_CityWar2Root.SelectPlayer(mData);
    }
}

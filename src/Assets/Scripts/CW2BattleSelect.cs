/*
 * Fills a city war 2 selection panel with defence, attack and fight cards taken from
 * CityWar2Data's player data. It also shows the attack and defence counts and updates the local
 * player's HP on an attack or defence card. Each Init rebuilds everything for the given city id.
 */
using UnityEngine;
using System.Collections.Generic;
public class CW2BattleSelect : MonoBehaviour {
    public GameObject mCw2WaitCard;
    public GameObject mCw2FightCard;
    public UILabelEx mAttackNum;
    public UILabelEx mDefenceNum;
    public Transform[] mDefenceRoot;
    public Transform[] mAttackRoot;
    public Transform[] mFightRoot;

    private List<CW2WaitCard> mAttackCardList = new List<CW2WaitCard>();
    private List<CW2WaitCard> mDefenceCardList = new List<CW2WaitCard>();
    private List<CW2FightCard> mFightCardList = new List<CW2FightCard>();
    /// <summary>
    /// Existing cards are destroyed and the lists cleared first, so repeated calls do not stack
    /// cards.
    /// </summary>
    public void Init(int cityID)
    {
        //destroy
        foreach (var card in mAttackCardList)
        {
            GameObject.Destroy(card.gameObject);
        }
        mAttackCardList.Clear();
        foreach (var card in mDefenceCardList)
        {
            GameObject.Destroy(card.gameObject);
        }
        mDefenceCardList.Clear();
        foreach (var card in mFightCardList)
        {
            GameObject.Destroy(card.gameObject);
        }
        mFightCardList.Clear();

        mAttackNum.text = "x" + CityWar2Data.Instance.mPlayerData.mAttackCount;
        mDefenceNum.text = "x" + CityWar2Data.Instance.mPlayerData.mDefenceCount;

        //generate keepcards
        int index = 0;
        foreach (var data in CityWar2Data.Instance.mPlayerData.mDefenceCardList)
        {
            // Cards beyond the number of slot transforms are skipped, so each slot holds at most
            // one card, filled in data order.
            if (index < mDefenceRoot.Length)
            {
                CW2WaitCard WaitCard = GameObject.Instantiate<GameObject>(mCw2WaitCard).GetComponent<CW2WaitCard>();
                // Scale and position are reset after parenting so that each card sits at its
                // slot's origin at unit scale.
                WaitCard.transform.parent = mDefenceRoot[index].transform;
                WaitCard.transform.localScale = Vector3.one;
                WaitCard.transform.localPosition = Vector3.zero;
                WaitCard.Init(data, cityID);

                mDefenceCardList.Add(WaitCard);
                ++index;
            }
        }

        index = 0;
        foreach (var data in CityWar2Data.Instance.mPlayerData.mAttackCardList)
        {
            if (index < mAttackRoot.Length)
            {
                CW2WaitCard WaitCard = GameObject.Instantiate<GameObject>(mCw2WaitCard).GetComponent<CW2WaitCard>();
                WaitCard.transform.parent = mAttackRoot[index].transform;
                WaitCard.transform.localScale = Vector3.one;
                WaitCard.transform.localPosition = Vector3.zero;
                WaitCard.Init(data, cityID);

                mAttackCardList.Add(WaitCard);
                ++index;
            }
        }

        index = 0;
        foreach (var data in CityWar2Data.Instance.mPlayerData.mFightCardList)
        {
            if (index < mFightRoot.Length)
            {
                CW2FightCard FightCard = GameObject.Instantiate<GameObject>(mCw2FightCard).GetComponent<CW2FightCard>();
                FightCard.transform.parent = mFightRoot[index].transform;
                FightCard.transform.localScale = Vector3.one;
                FightCard.transform.localPosition = Vector3.zero;
                FightCard.Init(data, cityID);

                mFightCardList.Add(FightCard);
                ++index;
            }
        }
    }

    /// <summary>
    /// Checks the attack cards, then the defence cards, for one whose uid equals the player's GUID,
    /// and updates only the first match. Fight cards are not searched.
    /// </summary>
    public void UpdateMyHP(int Hp)
    {
        foreach (var card in mAttackCardList)
        {
            if (card.mData.uid == XCPlayerManager.instance.Player.GUID)
            {
                card.UpdateHp(Hp);
                return;
            }
        }

        foreach (var card in mDefenceCardList)
        {
            if (card.mData.uid == XCPlayerManager.instance.Player.GUID)
            {
                card.UpdateHp(Hp);
                return;
            }
        }
    }

    void OnCloseClick()
    {
        this.gameObject.SetActive(false);
    }
}

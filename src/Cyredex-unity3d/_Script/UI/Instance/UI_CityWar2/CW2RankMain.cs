/*
 * Fills the ranking view for one force. Init sets the icon and description and sends the
 * leaderboard request. It then clears the previous cards and resets the top names to the "nobody"
 * text. When the request succeeds, AfterInit creates one card per entry in list order and copies
 * the first three boss names into kingName.
 */
using UnityEngine;
using System.Collections.Generic;

public class CW2RankMain : MonoBehaviour 
{
	public UISprite forceIcon;
	public UILabelEx forceDesp;

	public UILabelEx[] kingName;

	public GameObject rankCardPrefab;
	public UIGrid grid;

	public List<CW2RankCardUI> cardList = new List<CW2RankCardUI>();

	

	public void Init(EFObjectID forceID)
	{
		forceIcon.spriteName = EFUtility.GetForceIcon(forceID);
		forceDesp.text = EFUtility.GetForceDesp(forceID);

		// Results arrive through AfterInit, which appends to cardList and overwrites kingName.
		new ValvaTix.EvtGetUnionLeadboard(forceID, AfterInit);
		foreach(CW2RankCardUI card in cardList)
		{
			Destroy(card.gameObject);
		}
		cardList.Clear();

		// These placeholders stay for any top slot the leaderboard does not fill, for example when
		// it returns only one entry.
		for(int i=0; i<kingName.Length; i++)
		{
			kingName[i].text = COCLocalization.L.CW_Nobody;
		}
	}

	void AfterInit(bool ret, List<UnionRankData> rankList)
	{
		// On failure the view keeps the empty card list and the "nobody" labels set in Init.
		if(ret)
		{
			int cnt = rankList.Count;
			for(int i=0; i<cnt; i++)
			{
				UnionRankData data = rankList[i];
				CW2RankCardUI card = ((GameObject)GameObject.Instantiate(rankCardPrefab)).GetComponent<CW2RankCardUI>();
				card.transform.parent = grid.transform;
				card.transform.localScale = Vector3.one;
				card.transform.localPosition = Vector3.zero;
				// The list index is passed as the card's rank position, so entry 0 is shown as
				// first place.
				card.Init(data, i);
				cardList.Add(card);

				if (i < 3)
				{
					kingName[i].text = data.bossName;
				}
			}
			// Asks the grid to lay out the new children on its next update.
			grid.repositionNow = true;
		}
	}
}

/*
 * Builds and manages the list of tech cards. Init destroys any earlier cards, creates one
 * EmpireTeckCardUI per entry in EmpireTeckAssets in that order, and asks the grid to lay them out.
 * SetSelectTeck highlights cards by tech type, and TeckInfoUpdate makes every card re-read its
 * level.
 */
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////

public class EmpireTeckCardRoot : MonoBehaviour 
{
	public GameObject		mCardPrefab;
	public UIGrid 			mGrid;
	public List<EmpireTeckCardUI> cardList = new List<EmpireTeckCardUI>();

	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////
    
    public 	void 	Init()
	{
		foreach(EmpireTeckCardUI card in cardList)
		{
			Destroy(card.gameObject);
		}
		cardList.Clear();

		foreach(EmpireTeckConfigData data in EmpireTeckAssets.Instance.empireTeckData)
		{
			EmpireTeckCardUI card = (Instantiate(mCardPrefab) as GameObject).GetComponent<EmpireTeckCardUI>();
			card.transform.parent = this.mGrid.transform;
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;
			card.Init(data);
			cardList.Add(card);
		}
		mGrid.repositionNow = true;
	}

	public void SetSelectTeck(EmpireTeckType type)
	{
		foreach(EmpireTeckCardUI card in cardList)
		{
			// Each card whose type matches is selected and all others are cleared, so a type that
			// is not present clears the whole list.
			if(card.mData.teckType == type)
			{
				card.SetSelect(true);
			}
			else
			{
				card.SetSelect(false);
			}
		}
	}

	public void TeckInfoUpdate()
	{
		foreach(EmpireTeckCardUI card in cardList)
		{
			card.TeckInfoUpdate();
		}
	}
}

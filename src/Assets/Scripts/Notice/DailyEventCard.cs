/*
 * Rebuilds the daily discount event list as a vertical column of cards, with one section for
 * running events and one for upcoming events. Init calls RefreshPosition, which destroys the
 * previous cards and creates a card from the matching prefab for each event. It places each
 * section at fixed offsets below the current-events title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyEventCard : MonoBehaviour
{
	public GameObject PrefabCurrent;

	public GameObject PrefabNext;

	public UILabelEx lblTitleCurrent;

	public UILabelEx lblTitleNext;

	public GameObject contextRoot;

	private List<DailyEventSubCard> curEventList = new List<DailyEventSubCard>();

	private List<DailyEventSubCardS> nextEventList = new List<DailyEventSubCardS>();

	public void Init()
	{
		this.RefreshPosition();
	}

	private void RefreshPosition()
	{
		// Old cards are destroyed and the lists cleared so that repeated Init calls do not stack
		// duplicates.
		for (int i = this.curEventList.Count - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(this.curEventList[i].gameObject);
		}
		this.curEventList.Clear();
		for (int j = this.nextEventList.Count - 1; j >= 0; j--)
		{
			UnityEngine.Object.Destroy(this.nextEventList[j].gameObject);
		}
		this.nextEventList.Clear();
		List<DiscntEventData> eventDataList = XCPlayerManager.instance.eventDataList;
		bool hasCurrent = false;
		bool hasNext = false;
		// Events that are neither current nor next get no card and do not make either title show.
		foreach (DiscntEventData eventData in eventDataList)
		{
			if (eventData.isCurEvent())
			{
				hasCurrent = true;
			}
			else if (eventData.isNextEvent())
			{
				hasNext = true;
			}
		}
		// Layout starts at the current-events title's y and moves down: 90 to the first card and
		// 162 per current card, then up 60 for the next-events title, 80 to its first card and 125
		// per further card. For example, with the title at 0 and two current cards, the cards sit
		// at -90 and -252, the second title at -354 and the first next card at -434.
		float num = this.lblTitleCurrent.transform.localPosition.y;
		if (hasCurrent)
		{
			this.lblTitleCurrent.gameObject.SetActive(true);
			num -= 90f;
			foreach (DiscntEventData eventData in eventDataList)
			{
				if (eventData.isCurEvent())
				{
					DailyEventSubCard component = (UnityEngine.Object.Instantiate(this.PrefabCurrent, this.contextRoot.transform) as GameObject).GetComponent<DailyEventSubCard>();
					component.Init(eventData, this);
					this.curEventList.Add(component);
					component.transform.localScale = Vector3.one;
					component.transform.localPosition = new Vector3(0f, num, 0f);
					num -= 162f;
				}
			}
		}
		else
		{
			this.lblTitleCurrent.gameObject.SetActive(false);
		}
		// Without current events, the next-events title lands 60 above the current title's spot.
		if (hasNext)
		{
			this.lblTitleNext.gameObject.SetActive(true);
			num += 60f;
			this.lblTitleNext.transform.localPosition = new Vector3(-330f, num, -1f);
			num -= 80f;
			foreach (DiscntEventData eventData in eventDataList)
			{
				if (eventData.isNextEvent())
				{
					DailyEventSubCardS component2 = (UnityEngine.Object.Instantiate(this.PrefabNext, this.contextRoot.transform) as GameObject).GetComponent<DailyEventSubCardS>();
					component2.Init(eventData, this);
					this.nextEventList.Add(component2);
					component2.transform.localScale = Vector3.one;
					component2.transform.localPosition = new Vector3(-142f, num, 0f);
					num -= 125f;
				}
			}
		}
		else
		{
			this.lblTitleNext.gameObject.SetActive(false);
		}
	}
}

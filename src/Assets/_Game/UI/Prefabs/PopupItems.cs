/*
 * Shows one reward card at a time. Each push method destroys any card still on screen, stops its
 * timer, builds a new card from PrefabTipsCard under this object, fills it and sets its title.
 * After the given time a coroutine flags the fade, and Update then lowers Panel.alpha by 0.05 per
 * frame (about 20 frames from full) before destroying the card. The push methods differ only in
 * how they fill the card.
 */
using UnityEngine;
using System.Collections;
using ValvaTix;
using System.Collections.Generic;

/// <summary>
/// Parallel lists: GiftCount[i] is the count for GiftId[i], so GiftCount needs at least as many
/// entries as GiftId.
/// </summary>
public class PopupItemsData
{
	public List<EFObjectID> GiftId = new List<EFObjectID>();
	public List<int> GiftCount = new List<int>();
	public List<ValvaTix.Item> Items = new List<ValvaTix.Item>();
}

public class PopupItems : MonoBehaviour 
{
	public GameObject PrefabTipsCard;
	public UIPanel Panel;

	private PopupTipsCard mCard;
	private bool mNeedFadeOut;
	public void pushItems(List<Item> items, string message, float time = 2.0f)
	{
		if (mCard != null)
		{
			// Stopping the old timer keeps it from flagging the new card for fading early.
			// Clearing mNeedFadeOut halts any fade already running.
			StopAllCoroutines();
			GameObject.Destroy(mCard.gameObject);
			mNeedFadeOut = false;
			mCard = null;
		}
		if (mCard == null)
		{
			mCard = GameObject.Instantiate(PrefabTipsCard).GetComponent<PopupTipsCard>();
			mCard.transform.parent = gameObject.transform;//添加为父物体 子物体	
			mCard.transform.localPosition = Vector3.zero;
			mCard.transform.localScale = Vector3.one;
			mCard.SetData(items);
			mCard.Display(message);
			// Restores full opacity, since a previous fade may have left the panel partly
			// transparent.
			Panel.alpha = 1;
			StartCoroutine(WaitAndPrint(time));

		}
	}

	public void pushCombineGifts(PopupItemsData data, string message, float time = 2.0f)
	{
		if (mCard != null)
		{
			StopAllCoroutines();
			GameObject.Destroy(mCard.gameObject);
			mNeedFadeOut = false;
			mCard = null;
		}
		if (mCard == null)
		{
			mCard = GameObject.Instantiate(PrefabTipsCard).GetComponent<PopupTipsCard>();
			mCard.transform.parent = gameObject.transform;//添加为父物体 子物体	
			mCard.transform.localPosition = Vector3.zero;
			mCard.transform.localScale = Vector3.one;
			mCard.SetData(data.Items);
			for (int i = 0; i < data.GiftId.Count; i++)
			{
				// Gift ids and counts are read in pairs by index, after the item list has been
				// added.
				mCard.SetData(data.GiftId[i], data.GiftCount[i]);			
			}
			mCard.Display(message);
			Panel.alpha = 1;
			StartCoroutine(WaitAndPrint(time));
			
		}
	}

	public void pushSystemGifts(EFMailData.SystemGift data, string message, float time = 2.0f)
	{
		if (mCard != null)
		{
			StopAllCoroutines();
			GameObject.Destroy(mCard.gameObject);
			mNeedFadeOut = false;
			mCard = null;
		}
		if (mCard == null)
		{
			mCard = GameObject.Instantiate(PrefabTipsCard).GetComponent<PopupTipsCard>();
			mCard.transform.parent = gameObject.transform;//添加为父物体 子物体	
			mCard.transform.localPosition = Vector3.zero;
			mCard.transform.localScale = Vector3.one;
			mCard.SetData(data.Items);
			for (int i = 0; i < data.GiftId.Length; i++)
			{
				// Each count is cast to int before being passed to the card.
				mCard.SetData(data.GiftId[i], (int)data.GiftCount[i]);			
			}
			mCard.Display(message);
			Panel.alpha = 1;
			StartCoroutine(WaitAndPrint(time));
			
		}
	}

	public void pushResource(EFObjectID type, int num, string message, float time = 2.0f)
	{
		if (mCard != null)
		{
			StopAllCoroutines();
			GameObject.Destroy(mCard.gameObject);
			mNeedFadeOut = false;
			mCard = null;
		}
		if (mCard == null)
		{
			mCard = GameObject.Instantiate(PrefabTipsCard).GetComponent<PopupTipsCard>();
			mCard.transform.parent = gameObject.transform;//添加为父物体 子物体	
			mCard.transform.localPosition = Vector3.zero;
			mCard.transform.localScale = Vector3.one;
			mCard.SetData(type, num);
			mCard.Display(message);
			Panel.alpha = 1;
			StartCoroutine(WaitAndPrint(time));
		}
	}
	
	private IEnumerator WaitAndPrint(float waitTime) 
	{
		yield return new WaitForSeconds(waitTime);
		// Only raises the flag. The actual fade and destruction happen in Update.
		mNeedFadeOut = true;		
	}

	void Update()
	{
		if (mNeedFadeOut)
		{
			Panel.alpha = Panel.alpha - 0.05f;
			if (Panel.alpha == 0)
			{
				GameObject.Destroy(mCard.gameObject);
				mNeedFadeOut = false;
				mCard = null;
			}
			
		}
		
	}
}

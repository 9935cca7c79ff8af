/*
 * Builds one item card per reward under a grid, turning game items into WelfareRewardItem data or
 * creating resource cards directly. The list and array SetData overloads group entries by
 * item_code and subtract the stack the player already holds. Display is called after filling, to
 * flag the grid for repositioning and set the title.
 */
using UnityEngine;
using System.Collections.Generic;


public class PopupTipsCard : MonoBehaviour 
{
	public UILabelEx txtTitle;
	public GameObject prefabItem;
	public UICenterGrid gird;

	public void SetData(List<ValvaTix.Item> items)
	{
		// Each entry contributes its stack minus GetItemStack's value for it. For example, an
		// incoming stack of 15 with a held value of 10 yields 5.
		List<ValvaTix.Item> newItems = new List<ValvaTix.Item>();

		foreach (ValvaTix.Item it in items)
		{
			int curStatck = XCItemDataManager.Instance.GetItemStack(it);
			
			bool find = false;
			// Linear search for an earlier entry with the same item_code, whose stack gets this
			// entry's difference added.
			for (int j = 0; j < newItems.Count; j++)
			{
				if (newItems[j].item_code == it.item_code)
				{
					ValvaTix.Item newItem = newItems[j];
					newItem.stack = newItem.stack + (int)it.stack - curStatck;
					find = true;
					break;
				}
			}
			if (!find)
			{
				ValvaTix.Item newItem = new ValvaTix.Item();
				newItem.item_code = it.item_code;
				newItem.stack = (int)it.stack - curStatck;
				newItems.Add(newItem);
			}

		}

		foreach (ValvaTix.Item it in newItems)
		{
			InterInitItem(it);
		}

	}

	public void SetData(ValvaTix.Item[] items)
	{
		List<ValvaTix.Item> newItems = new List<ValvaTix.Item>();
		
		foreach (ValvaTix.Item it in items)
		{
			int curStatck = XCItemDataManager.Instance.GetItemStack(it);
			
			bool find = false;
			for (int j = 0; j < newItems.Count; j++)
			{
				if (newItems[j].item_code == it.item_code)
				{
					ValvaTix.Item newItem = newItems[j];
					newItem.stack = newItem.stack + (int)it.stack - curStatck;
					find = true;
					break;
				}
			}
			if (!find)
			{
				ValvaTix.Item newItem = new ValvaTix.Item();
				newItem.item_code = it.item_code;
				newItem.stack = (int)it.stack - curStatck;
				newItems.Add(newItem);
			}			
		}

		foreach (ValvaTix.Item it in newItems)
		{
			InterInitItem(it);
		}
	}

	/// <summary>
	/// Unlike the collection overloads, this uses the stack as given, without subtracting anything
	/// already held.
	/// </summary>
	public void SetData(ValvaTix.Item item)
	{
		InterInitItem(item);
	}

	void InterInitItem(ValvaTix.Item item)
	{
		WelfareRewardItem itemData = new WelfareRewardItem();
		itemData.item_code = item.item_code;
		itemData.item_num = (int)item.stack;
		createItemCard(itemData);
	}

	public void SetData(EFObjectID type, int num)
	{
		createResourceCard(type, num);
	}

	public void Display(string title)
	{
		gird.repositionNow = true;
		txtTitle.text = title;
	}

	void createResourceCard(EFObjectID type, int num) 
	{
		WelfareItemCard card = GameObject.Instantiate(prefabItem).GetComponent<WelfareItemCard>();
		card.transform.parent = gird.transform;
		card.InitWelfareResource (type, num);
		// Every card is scaled to 0.8 and placed at the grid origin.
		card.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		card.transform.localPosition = Vector3.zero;
	}
	
	
	void createItemCard(WelfareRewardItem itemData) 
	{
		WelfareItemCard card = GameObject.Instantiate(prefabItem).GetComponent<WelfareItemCard>();
		card.transform.parent = gird.transform;
		card.InitWelfareItem (itemData);
		card.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		card.transform.localPosition = Vector3.zero;
	}
}

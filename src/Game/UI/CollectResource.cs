/*
 * Shows a clickable collect hint above a resource building in the build scene. Init takes a pooled
 * element and adds this instance to the shared hint list. It also routes the element's button
 * message here and shows the gold or food sprite. Each frame, Update tints the background when the
 * player's stock of that resource equals its maximum. Clear removes the instance from the list
 * before it returns the element, and SelectOnUI passes a press on this object to the build scene
 * manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectResource : EFObjectUI
{
	protected UISprite bg;
	protected UISprite gold;
	protected UISprite food;
	
	protected Resource mResource;
	protected PlayerData mPlayerData;
	
	public void Init(float yOffset, Resource resource)
	{
		// An instance already in the hint list returns early, so the list never holds duplicates
		// and a repeated Init changes nothing.
		if(!(EFCamera.instance.activeSceneManager is XCBuildSceneManager) || sUIHintList.Contains(this)) return;
		
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.CollectResource);
		}
		
		// When the building is being created from the UI, activation is not scheduled, so the
		// element stays hidden until Show is called.
		if(!EFCamera.instance.activeSceneManager.createBuildingFromUI)
		{
			mActiveNextFrame = true;
		}
		
		mYOffset = yOffset;
		
		mResource = resource;
		
		UIButtonMessage buttonMessage = mObjectUI.ui.GetComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		
		if(bg == null)
		{
			bg = mObjectUI.ui.transform.FindChild("BG").GetComponent<UISprite>();
		}
		if(gold == null)
		{
			gold = mObjectUI.ui.transform.FindChild("ResourceRoot/Gold").GetComponent<UISprite>();
		}
		if(food == null)
		{
			food = mObjectUI.ui.transform.FindChild("ResourceRoot/Food").GetComponent<UISprite>();
		}

		// A resource other than gold or food leaves both sprites as they were.
		if(resource == Resource.RESOURCE_Gold)
		{
			gold.gameObject.SetActive(true);
			food.gameObject.SetActive(false);
		}
		else if(resource == Resource.RESOURCE_Food)
		{
			gold.gameObject.SetActive(false);
			food.gameObject.SetActive(true);
		}

		sUIHintList.Add(this);
		
		// Update depends on this player reference, which is set only after a successful Init.
		mPlayerData = XCPlayerManager.instance.Player;
	}
	
	protected override void UpdateWorldPos()
	{
		mPos = transform.position;
		mPos.y += mYOffset+1.0f;
	}
	
	protected override void Update()
	{
		base.Update();
		
		if(mObjectUI == null) return;
		
		// Only an exact match with the maximum counts as full; any lower stock turns the
		// background back to white.
		if((mResource == Resource.RESOURCE_Gold && mPlayerData.GetGold() == mPlayerData.GetGoldMax())
		   || (mResource == Resource.RESOURCE_Food && mPlayerData.GetFood() == mPlayerData.GetFoodMax()))
		{
			bg.color = new Color(0.988f, 0.000f, 0.180f);
		}
		else
		{
			bg.color = Color.white;
		}
	}
	
	public override void Clear()
	{
		if(sUIHintList.Contains(this))
		{
			sUIHintList.Remove(this);
		}
		
		base.Clear();
		
		bg = null;
		gold = null;
		food = null;
	}
	
	protected void SelectOnUI()
	{
		XCBuildSceneManager tempBSM = EFCamera.instance.buildSceneManager;
		tempBSM.OnPress(gameObject, Vector3.zero);
	}
}

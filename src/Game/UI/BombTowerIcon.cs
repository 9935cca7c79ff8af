/*
 * Shows one of three resource sprites above an object, placed with both a vertical and a
 * horizontal world offset. On first use SetResource takes a pooled BombIcon element and shows it.
 * It then looks up the three child sprites and turns on exactly one. Close turns all three off but
 * leaves the element itself active.
 */
using UnityEngine;

public class BombTowerIcon : EFObjectUI
{
	protected UISprite red;
	protected UISprite none;
	protected UISprite food;
	
	public Resource mResource;
	protected PlayerData mPlayerData;
	
	protected float mXOffset = 0;
	
	public void Close()
	{
		if(red != null)
		{
			red.gameObject.SetActive(false);
		}        	
		if(none != null)
		{
			none.gameObject.SetActive(false);
		}
		if(food != null)
		{
			food.gameObject.SetActive(false);
		}
	}
	
	public void SetResource(Resource resource, float yOffset, float xOffset)
	{
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.BombIcon);
		}
		
		Show();
		
		mYOffset = yOffset;
		mXOffset = xOffset;
		mResource = resource;
		
		// These lookups run on every SetResource call; until the first one, Close finds all three
		// null and changes nothing.
		red = mObjectUI.ui.transform.FindChild("root/biRed").GetComponent<UISprite>();
		none = mObjectUI.ui.transform.FindChild("root/biNone").GetComponent<UISprite>();
		food = mObjectUI.ui.transform.FindChild("root/biFood").GetComponent<UISprite>();
		
		if(resource == Resource.RESOURCE_Food)
		{
			red.gameObject.SetActive(false);
			none.gameObject.SetActive(false);
			food.gameObject.SetActive(true);
		}
		else if(resource == Resource.RESOUECE_Red)
		{
			red.gameObject.SetActive(true);
			none.gameObject.SetActive(false);
			food.gameObject.SetActive(false);
		}
		else
		{
			red.gameObject.SetActive(false);
			none.gameObject.SetActive(true);
			food.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Adds the horizontal offset stored by SetResource to the base vertical placement.
	/// </summary>
	protected override void UpdateWorldPos()
	{
		mPos = transform.position;
		mPos.y += mYOffset;
		mPos.x += mXOffset;
	}
}

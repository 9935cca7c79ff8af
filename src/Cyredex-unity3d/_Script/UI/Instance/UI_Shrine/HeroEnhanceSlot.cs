/*
 * Shows one hero in the enhancement screen's hero list: its icon, star-coloured background and a
 * marker for whether it is in the attack line-up. Clicking hands the ID to UIEnhancement so that
 * it can select the hero's equipment.
 */
using UnityEngine;

public class HeroEnhanceSlot : MonoBehaviour 
{
	public UISprite heroBG;
	public UISprite icon;
	public GameObject fightRoot;

	public EFObjectID mObjectID;

	public void Init(EFObjectID id)
	{
		mObjectID = id;
		fightRoot.SetActive(false);

		// For ID_None only the fight marker is hidden; the icon keeps whatever state it already
		// had.
		if(mObjectID != EFObjectID.ID_None)
		{
			// MakePixelPerfect resizes the sprite, so the previous scale is saved and restored to
			// keep the slot's layout.
			Vector3 scale = icon.transform.localScale;
			icon.gameObject.SetActive(true);
			icon.spriteName =  EFUtility.GetHeroIconName(mObjectID, true);
			icon.MakePixelPerfect();
			icon.transform.localScale = scale;
			HeroData heroData = XCPlayerManager.instance.Player.heroDict[mObjectID];
			heroBG.spriteName = EFUtility.GetHeroColor((int)XCPlayerManager.instance.Player.heroDict[mObjectID].starValue);

			// A non-zero slotAttackIndex means the hero is assigned to an attack slot.
			if(heroData.slotAttackIndex!=0)
			{
				fightRoot.SetActive(true);
			}
		}
	}

	void OnHeroSelectClick()
	{
		UIEnhancement.sInstance.SelectHeroEquipment(mObjectID);
	}


}

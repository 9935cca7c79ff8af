/*
 * A hero slot in the PvP selection list that shows the hero's icon and star-based background, and
 * is visible only while the hero's PvPPos equals -1.
 */
using UnityEngine;
using EZProtocol;

public class HeroPvPSlot : MonoBehaviour
{
	public UISprite bg;
	public UISprite icon;
	public GameObject fight;
	public HeroData mHero;

	public void Init(HeroData heroData)
	{
		this.mHero = heroData;
		this.icon.spriteName = EFUtility.GetHeroIconName((EFObjectID)this.mHero.objectID, true);
		this.bg.spriteName = EFUtility.GetHeroColor((int)this.mHero.starValue);
		this.fight.SetActive(false);
		if (this.mHero.PvPPos == -1)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Applies the same visibility rule as Init again, using the current PvPPos of the cached hero.
	/// </summary>
	public void UpdateFightStatus()
	{
		if (this.mHero.PvPPos == -1)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnDrag(Vector2 delta)
	{
	}
}

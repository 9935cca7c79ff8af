/*
 * A hero slot that shows one of three states: locked with a level requirement, empty, or holding a
 * hero icon. The first Init builds the locked or empty state. The second Init fills the slot from
 * an object ID and greys the icon when the hero is unhealthy. FireAttack and FireDefence hand the
 * hero back to HeroUI and clear the slot. Fire only forwards to HeroUI based on the attack flag.
 */
using UnityEngine;
using EZProtocol;

public class HeroSlot : MonoBehaviour
{
	public UISprite bg;
	public UISprite icon;
	public GameObject unlockPart;
	public GameObject emptyPart;
	public UILabelEx unlockLabel;
	public GameObject heroIcon;
	public UISprite heroBG;
	private HeroUI mHeroUI;
	public EFObjectID mObjectID;
	private bool mIsAttack;
	
	/// <summary>
	/// Leaves the slot without a hero. For example, require 10 with shineLevel 8 shows the locked
	/// label, while require 8 with shineLevel 8 shows the empty slot.
	/// </summary>
	public void Init(int require, int shineLevel, bool isAttack = false)
	{
		this.icon.gameObject.SetActive(false);
		this.heroIcon.SetActive(false);
		if (require > shineLevel)
		{
			this.unlockPart.SetActive(true);
			this.unlockLabel.text = string.Format(COCLocalization.L.HM_LEVELLIMIT, require);
			this.emptyPart.SetActive(false);
		}
		else
		{
			this.unlockPart.SetActive(false);
			this.emptyPart.SetActive(true);
		}
		this.mIsAttack = isAttack;
		this.mObjectID = EFObjectID.ID_None;
	}

	/// <summary>
	/// Needs a HeroUI for the fire methods to call later. A non-None id must be a key in the
	/// player's heroDict, or the star lookup throws.
	/// </summary>
	public void Init(HeroUI heroUI, EFObjectID id, HeroState state, bool isAttack = false)
	{
		this.mHeroUI = heroUI;
		this.mObjectID = id;
		this.unlockPart.SetActive(false);
		if (this.mObjectID == (EFObjectID.ID_None))
		{
			this.icon.gameObject.SetActive(false);
			this.heroIcon.SetActive(false);
			this.emptyPart.SetActive(true);
		}
		else
		{
			this.emptyPart.SetActive(false);
			Vector3 localScale = this.icon.transform.localScale;
			this.icon.gameObject.SetActive(true);
			this.icon.spriteName = EFUtility.GetHeroIconName(this.mObjectID, true);
			this.icon.MakePixelPerfect();
			this.icon.transform.localScale = localScale;
			this.heroBG.spriteName = EFUtility.GetHeroColor((int)XCPlayerManager.instance.Player.heroDict[this.mObjectID].starValue);
			this.heroIcon.SetActive(true);
			// A null state leaves the icon's grayscale at whatever value it had before.
			if (state != null)
			{
				if (state.isHealth)
				{
					this.icon.grayScale = 0f;
				}
				else
				{
					this.icon.grayScale = 1f;
				}
			}
		}
		this.mIsAttack = isAttack;
	}

/// <summary>
/// Only acts when a hero is present; after notifying HeroUI it resets the slot to ID_None and the
/// empty look.
/// </summary>
private void FireDefence()
{
    if (this.mObjectID != EFObjectID.ID_None)
    {
        this.mHeroUI.FireDefence(this.mObjectID);
        this.mObjectID = EFObjectID.ID_None;
        this.icon.gameObject.SetActive(false);
        this.heroIcon.SetActive(false);
        this.emptyPart.SetActive(true);
    }
}
/// <summary>
/// Works like FireDefence but calls HeroUI.FireAttack.
/// </summary>
private void FireAttack()
{
    if (this.mObjectID != EFObjectID.ID_None)
    {
        this.mHeroUI.FireAttack(this.mObjectID);
        this.mObjectID = EFObjectID.ID_None;
        this.icon.gameObject.SetActive(false);
        this.heroIcon.SetActive(false);
        this.emptyPart.SetActive(true);
    }
}

	/// <summary>
	/// Picks attack or defence from the flag given to Init. Unlike FireAttack and FireDefence, it
	/// keeps the hero ID and leaves the visuals unchanged.
	/// </summary>
	private void Fire()
	{
		if (this.mObjectID != (EFObjectID.ID_None))
		{
			if (this.mIsAttack)
			{
				this.mHeroUI.FireAttack(this.mObjectID);
			}
			else
			{
				this.mHeroUI.FireDefence(this.mObjectID);
			}
		}
	}
}

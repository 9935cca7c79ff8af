/*
 * Fills a two-sided battle panel. The plain fields show the data's own player and the E-prefixed
 * fields show the opponent, using the e-prefixed values. Each level is derived from experience,
 * each logo and force icon is looked up by id, and the title gets the in-battle text.
 */
using UnityEngine;

public class CW2FightInfo : MonoBehaviour
{
	public UILabelEx lblName;

	public UILabel lblLevel;

	public UISprite sprLogo;

	public UILabelEx lblForceName;

	public UISprite sprForceIcon;

	public UILabelEx ElblName;

	public UILabel ElblLevel;

	public UISprite EsprLogo;

	public UILabelEx ElblForceName;

	public UISprite EsprForceIcon;

	public UILabelEx lblTitle;

	public void Init(BattleFightData data)
	{
		lblName.text = data.name;
		lblLevel.text = EFUtility.PlayerExp2Level(data.exp).ToString();
		sprLogo.spriteName = LogoData.Instance.GetLogoData(data.logoID).spriteIcon;
		lblForceName.text = EFUtility.GetForceName(data.forceID);
		sprForceIcon.spriteName = EFUtility.GetForceIcon(data.forceID);
		ElblName.text = data.eName;
		ElblLevel.text = EFUtility.PlayerExp2Level(data.eExp).ToString();
		EsprLogo.spriteName = LogoData.Instance.GetLogoData(data.eLogoID).spriteIcon;
		ElblForceName.text = EFUtility.GetForceName(data.eForceID);
		EsprForceIcon.spriteName = EFUtility.GetForceIcon(data.eForceID);
		lblTitle.text = COCLocalization.L.CW_InBattle;
	}
}

/*
 * Shows a logo sprite chosen by id and tints the optional background according to the logo's type.
 * SetLogoIcon looks up the predefined data and does nothing if there is none. A type other than
 * the four handled ones leaves the background colour unchanged. Clicking the logo calls
 * Display(false) on InputNameUI.instance.
 */
using UnityEngine;
using UnityEngine;

public class LogoUI : MonoBehaviour
{
	public UISprite logo;
	public UISprite logoBG;

	private LogoDataPreDefineData data;

	public void SetLogoIcon(EFObjectID logoID)
	{
		data = LogoData.Instance.GetLogoData(logoID);
		if(data != null)
		{
			logo.spriteName = data.spriteIcon;
			logo.MakePixelPerfect();
			if(logoBG != null)
			{
				if(data.logoType == LogoType.boy)
				{
					logoBG.color = LogoData.Instance.BoyColor;
				}
				else if(data.logoType == LogoType.girl)
				{
					logoBG.color = LogoData.Instance.GirlColor;
				}
				else if(data.logoType == LogoType.time)
				{
					logoBG.color = LogoData.Instance.TimeColor;
				}
				else if(data.logoType == LogoType.spc)
				{
					logoBG.color = LogoData.Instance.SpcColor;
				}
			}
		}    
	}

	public void OnLogoClick()
	{
		InputNameUI.instance.Display(false);
	}
}

/*
 * Fills a gift sender's name, logo icon, job text and level, the level computed from the raw
 * experience value.
 */
using UnityEngine;

public class GiftName : MonoBehaviour
{
  public UILabelEx    lblName;
  public UILabel      lblJob;
  public UILabel      lblLevel;
  public UISprite     logoIcon;

  public void Init(EmpireGiftDetailData data)
  {
    lblName.text = data.name;
    LogoData.Instance.SetLogoDataIcon(logoIcon, (EFObjectID)data.head);
    lblJob.text = CocUIUtility.ConvertJob(data.job);
    lblLevel.text = EFUtility.PlayerExp2Level(data.exp).ToString();
  }
}

/*
 * One popup hosts several prompt panels. Each public show method opens the window, hides all
 * panels through CloseAll and activates one, storing what its confirm handler later needs: a
 * callback, amounts or a hero ID. The parameterless handlers then close the window and act, mostly
 * through the build scene manager. UseDiamond checks the diamond balance and deducts it on the
 * client unless the callback's class carries PayByServerInterface, while the star, red and medal
 * confirmations only call Confirm. Each stored callback is cleared once used.
 */
using UnityEngine;
using CustomAttributes;

public class GemPromptBox : CocUIBase
{
  /// <summary>
  /// 如果有多种钻石和合开支的需求，考虑实现该接口并设置payDiamondCount为支出数量。
  /// </summary>
  public interface IConfirmUseDiamond
  {
    void Confirm();
    /// <summary>
    /// Amount shown on the panel; UseDiamond also checks and deducts it as diamonds.
    /// </summary>
    int payDiamondCount { get; }
  }

  /// <summary>
  /// 如果开支需要获得开支类型的ID，考虑实现该接口
  /// </summary>
  public interface IConfirmUseDiamondWR : IConfirmUseDiamond
  {
    /// <summary>
    /// UseDiamond passes this value as the third ChangeResource argument; callbacks without this
    /// interface pass 0.
    /// </summary>
    int UDR();
  }

  public GameObject needMoreResRoot;
  public GameObject enterGemShopRoot;
  public GameObject freeUpBuilderRoot;
  public GameObject confirmUseDiamond;
  public GameObject confirmUseRed;
  public GameObject confirmUseMedal;
  public GameObject recoverHeroHPRoot;
  public GameObject confirmMulUpgradeRoot;
  public GameObject confirmUseStar;
  public GameObject cancelUpgradeRoot;
  
  public UILabelEx moreGemInfo;
  public UILabel moreGemNum;
  public UILabel freeUpGemNum;

  public UILabel confirmUseDiamondMsg;

  public UILabel confirmUseDiamondNum;

  public UISprite heroIcon;

  public UILabel recoverGemNum;

  public UILabel confirmResourceNum;

  public UILabel confirmUseStarMsg;

  public UILabel confirmUseStarNum;

  public UILabel cancelUpgradeTitle;

  public UILabel cancelUpgradeContent;

  public UILabel confirmUseRedMsg;
  public UILabel confirmUseRedNum;

  public UILabel confirmUseMedalMsg;
  public UILabel confirmUseMedalNum;

  ////////////////////////////////////////////////////////////////////
  private WorseInt mResource;
  /// <summary>
  /// mResource, mGemNum and mResourceNum are written by NeedMoreRes and read by
  /// GemExchangeResource.
  /// </summary>
  private WorseInt mGemNum;
  private WorseInt mResourceNum;

  /// <summary>
  /// Star, red and medal confirmations share this interface; ConfirmUseMedal stores its callback in
  /// the red slot, so UseRed is what runs it.
  /// </summary>
  private IConfirmUseDiamond mConfirmUseDiamondCallback;
  private IConfirmUseDiamond mConfirmUseStarCallback;
  private IConfirmUseDiamond mConfirmUseRedCallback;

  private EFObjectID mRecoverHeroID;

  /// <summary>
  /// Each show method calls this after Open and then activates one root, so a single panel is
  /// visible at a time.
  /// </summary>
  private void CloseAll()
  {
    needMoreResRoot.SetActive(false);
    enterGemShopRoot.SetActive(false);
    freeUpBuilderRoot.SetActive(false);
    confirmUseDiamond.SetActive(false);
    recoverHeroHPRoot.SetActive(false);
    confirmMulUpgradeRoot.SetActive(false);
    confirmUseStar.SetActive(false);
    cancelUpgradeRoot.SetActive(false);
    confirmUseRed.SetActive(false);
    confirmUseMedal.SetActive(false);
  }

  /// <summary>
  /// Stores the type and amounts for a later GemExchangeResource call before building the text from
  /// the localized prefix, the amount and the resource name.
  /// </summary>
  public void NeedMoreRes(Resource type, int resourceNum, int gemNum)
  {
    Open(false);
    mResource = (int)type;
    mGemNum = gemNum;
    mResourceNum = resourceNum;
    CloseAll();
    needMoreResRoot.SetActive(true);
    moreGemInfo.text = COCLocalization.L.GetString("WM_BUYMISS")
                       + " " + resourceNum + CocUIUtility.ConvertResourceType(type);
    moreGemNum.text = gemNum.ToString();
  }

  public void FreeUpBuilder(int gemNum)
  {
    Open(true);
    CloseAll();
    freeUpBuilderRoot.SetActive(true);
    freeUpGemNum.text = gemNum.ToString();
  }

  public void EnterGemShop()
  {
    Open(true);
    CloseAll();
    enterGemShopRoot.SetActive(true);
  }

  public void ConfirmUseDiamond(IConfirmUseDiamond callback)
  {
    ConfirmUseDiamond(callback, COCLocalization.L.WM_USEDIAMOND);
  }

  public void ConfirmUseDiamond(IConfirmUseDiamond callback, string msg)
  {
    confirmUseDiamondMsg.text = msg;
    Open(true);
    CloseAll();
    confirmUseDiamond.SetActive(true);
    confirmUseDiamondNum.text = callback.payDiamondCount.ToString();
    mConfirmUseDiamondCallback = callback;
  }

  public void RecoverHeroHP(EFObjectID objectID, int gemNum, int orgNum)
  { 
    Open(false);
    CloseAll();
    recoverHeroHPRoot.SetActive(true);
    mRecoverHeroID = objectID;
    heroIcon.spriteName = EFUtility.GetHeroIconName(objectID, false);
    heroIcon.MakePixelPerfect();
    // Shows a discount as NGUI markup: orgNum 20 and gemNum 15 give "20➨[00ff00]15[-]", with the
    // new price in green.
    if (gemNum < orgNum)
    {
      recoverGemNum.text = (orgNum).ToString() + "➨[00ff00]" + gemNum.ToString() + "[-]";
    }
    else
    {
      recoverGemNum.text = gemNum.ToString();
    }
  }

  public void ConfirmMultiUpgrade(int resNum)
  {
    Open(false);
    CloseAll();
    confirmMulUpgradeRoot.SetActive(true);
    confirmResourceNum.text = resNum.ToString();
  }

  public void ConfirmUseStar(IConfirmUseDiamond callback, string msg)
  {
    confirmUseStarMsg.text = msg;
    Open(true);
    CloseAll();
    confirmUseStar.SetActive(true);
    confirmUseStarNum.text = callback.payDiamondCount.ToString();
    mConfirmUseStarCallback = callback;
  }

  public void ConfirmUseRed(IConfirmUseDiamond callback)
  {
    confirmUseRedMsg.text = COCLocalization.L.WM_USERED;
    Open(true);
    CloseAll();
    confirmUseRed.SetActive(true);
    confirmUseRedNum.text = callback.payDiamondCount.ToString();
    mConfirmUseRedCallback = callback;
  }

  public void ConfirmUseMedal(IConfirmUseDiamond callback)
  {
    confirmUseMedalMsg.text = COCLocalization.L.WM_UseMedal;
    Open(true);
    CloseAll();
    confirmUseMedal.SetActive(true);
    confirmUseMedalNum.text = callback.payDiamondCount.ToString();
    mConfirmUseRedCallback = callback;
  }

  public void CancelUpgrade(int level)
  {
    Open(true);
    CloseAll();
    cancelUpgradeRoot.SetActive(true);
    // Level 0 counts as an unfinished build, so the build-cancel texts are used.
    if(level == 0)
    {
      cancelUpgradeTitle.text = COCLocalization.L.MSG_CANCELBUILDTITLE;
      cancelUpgradeContent.text = COCLocalization.L.MSG_CANCELBUILD;
    }
    else
    {
      cancelUpgradeTitle.text = COCLocalization.L.MSG_CANCELUPGRADETITLE;
      cancelUpgradeContent.text = COCLocalization.L.MSG_CANCELUPGRADE;
    }
  }
  
  ////////////////////////////////////////////////////////////////////

  void GemExchangeResource()
  {
    // Acts only when an owner registered an exchange delegate, as EmpireTaskCardLock does on a
    // gold shortage; clearing it after the call means each registration runs once.
    XCSceneManager scene = EFCamera.instance.activeSceneManager;
    if (scene.gemExchangeResDelegate != null)
    {
      Resource res = (Resource)(int)mResource;
      scene.gemExchangeResDelegate(res, mGemNum, mResourceNum);
      scene.gemExchangeResDelegate = null;
      FlurryManager.LogEvent(FlurryManager.EventType.ExchangeResource, EFCamera.instance.buildSceneManager.townCenter.level.ToString(), res.ToString(), mGemNum.ToString());
    }
  }

  void FreeUp()
  {
    OnClickClose();
    EFCamera.instance.buildSceneManager.FreeUpBuilder();
  }

  void EnterShop()
  {
    // Order matters: cancel any pending build, close, tell the build UI to handle OnClickBuild (no
    // error if nothing receives it), then open the shop's treasure tab.
    EFCamera.instance.buildSceneManager.CancelBuild();
    OnClickClose();
    BrareVioManager.instance.buildUI.SendMessage("OnClickBuild", SendMessageOptions.DontRequireReceiver);
    ShopUI.instance.OnTreasureClick();
  }

  void UseDiamond()
  {
    OnClickClose();
    // The field is cleared before any check, so a repeated click finds null and returns.
    IConfirmUseDiamond callback = this.mConfirmUseDiamondCallback;
    this.mConfirmUseDiamondCallback = null;
    if (callback == null)
    {
      return;
    }

    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
    // With too few diamonds nothing happens and the callback is dropped.
    if (bsm.HasEnoughResource(Resource.RESOURCE_Diamond, callback.payDiamondCount))
    {
      // 是不是要求使用远程验证
      object[] attr = callback.GetType().GetCustomAttributes(false);
      // Only the first custom attribute is inspected.
      if (attr.Length > 0 && attr[0] is PayByServerInterfaceAttribute)
      {
        // 不需要在客户端扣除，请服务器协议中验证完成后扣除
      }
      else
      {
        bsm.ChangeResource(Resource.RESOURCE_Diamond, -callback.payDiamondCount, callback is IConfirmUseDiamondWR ? (callback as IConfirmUseDiamondWR).UDR() : 0, true);
      }
      // Confirm runs whether the client deducted here or the server is left to deduct.
      callback.Confirm();
    }
  }

  void UseStar()
  {
    OnClickClose();
    // No balance check or deduction here; the callback's Confirm decides what is paid.
    if(mConfirmUseStarCallback == null)
    {
      return;
    }

    mConfirmUseStarCallback.Confirm();
    mConfirmUseStarCallback = null;
  }

  void UseRed()
  {
    OnClickClose();
    if (mConfirmUseRedCallback == null)
    {
      return;
    }

    mConfirmUseRedCallback.Confirm();
    mConfirmUseRedCallback = null;
  }

  void RecoverHP()
  {
    OnClickClose();
    // Uses the hero ID stored by RecoverHeroHP.
    EFCamera.instance.buildSceneManager.RecoverHeroHP(mRecoverHeroID);
  }

  void MultiUpgrade()
  {
    OnClickClose();
    EFCamera.instance.buildSceneManager.Upgrade();
  }

  void Canceled()
  {
    OnClickClose();
    EFCamera.instance.buildSceneManager.CancelUpgrade();
  }

  public void OnClickClose()
  {
    Close();
  }
}

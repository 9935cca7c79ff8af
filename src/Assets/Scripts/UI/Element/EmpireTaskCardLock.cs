/*
 * Drives the locked card of one empire task slot. Init looks up the purchase entry at an index and
 * then does one of two things: it shows a warning in place of every buy option, or it shows the
 * unlock reward with whichever pep, gold and diamond buttons the entry's prices and limits allow.
 * Diamond and pep clicks go through GemPromptBox confirmations that carry a
 * CConfirmUnlockEmpireTask callback. Gold clicks go through a yes/no dialog that spends gold
 * directly or falls back to a gem exchange.
 */
using ValvaTix;
using CustomAttributes;
using UnityEngine;

public class EmpireTaskCardLock : MonoBehaviour
{
  public GameObject m_GOTipUnlock;  // 木板提示
  public UILabel m_LblRewardHonor;
  public UITable m_TblRewardHonor;
  public UILabel m_LblWarning;  // 警告，不满足条件

  public GameObject m_GOBtnBuyByPep;
  public UILabel m_LblPepCount;
  public GameObject m_GOBtnBuyByDiamond;
  public UILabel m_LblDiamondCount;
  public GameObject m_GOBtnBuyByGold;
  public UILabel m_LblGoldCount;

  /// <summary>
  /// Set by Init and -1 until then; every click handler indexes the purchase array with it, so Init
  /// must run before any click.
  /// </summary>
  int mIndex = -1;
  
  /// <summary>
  /// Hides the reward tip and all buy buttons and shows only the given text; Init calls it for each
  /// unmet limit and returns right after.
  /// </summary>
  public void InitWithWarning (string warning)
  {
    // no unlock tip.
    m_GOTipUnlock.SetActive(false);
    m_TblRewardHonor.gameObject.SetActive(false);
    m_LblWarning.gameObject.SetActive(true);

    // no buy button
    m_GOBtnBuyByPep.SetActive(false);
    m_GOBtnBuyByDiamond.SetActive(false);
    m_GOBtnBuyByGold.SetActive(false);

    m_LblWarning.text = warning;
  }

	public void Init(PlayerData player, int index)
  {
    mIndex = index;
    EmpireTaskPurchaseData [] tasks = EmpireTaskPredefinedData.Instance.m_PurchaseData;
    EmpireTaskPurchaseData task = tasks[index];
    // The guild job is checked first, so a low job hides every price even when the level limits
    // are met.
    if (player.GuildInfo.Job < task.m_JobLimit)
    {
      InitWithWarning(string.Format(COCLocalization.L.IET_ET_TIP_LOCKLIMIT_JOB, CocUIUtility.ConvertJob(task.m_JobLimit)));
      return;
    }

    int defaultGold = (int)task.m_Gold;
    // With a pep or gold price, the player and town hall limits only gate the diamond button and
    // never raise a warning; e.g. pep 10, gold 0, diamond 50 with the player under the level limit
    // shows just the pep button.
    if (task.m_Pep > 0 || defaultGold > 0)
    {
      if (task.m_Diamond > 0 && player.GetLevel() >= task.m_PlayerLevelLimit && EFCamera.instance.buildSceneManager.townCenter.level >= task.m_TownHallLevelLimit)
      {
        m_GOBtnBuyByDiamond.SetActive(true);
        m_LblDiamondCount.text = task.m_Diamond.ToString();
      }
      else
      {
        m_GOBtnBuyByDiamond.SetActive(false);
      }

      if (task.m_Pep > 0)
      {
        m_GOBtnBuyByPep.SetActive(true);
        m_LblPepCount.text = task.m_Pep.ToString();
      }
      else
      {
        m_GOBtnBuyByPep.SetActive(false);
      }

      if (defaultGold > 0)
      {
        m_GOBtnBuyByGold.SetActive(true);
        m_LblGoldCount.text = defaultGold.ToString();
      }
      else
      {
        m_GOBtnBuyByGold.SetActive(false);
      }
    }
    else
    {
      // For diamond-only entries, each unmet level limit replaces the card with a warning instead.
      if (player.GetLevel() < task.m_PlayerLevelLimit)
      {
        InitWithWarning(string.Format(COCLocalization.L.IET_ET_TIP_LOCKLIMIT_LV, task.m_PlayerLevelLimit));
        return;
      }

      if (EFCamera.instance.buildSceneManager.townCenter.level < task.m_TownHallLevelLimit)
      {
        InitWithWarning(string.Format(COCLocalization.L.IST_LEVELLIMIT, task.m_TownHallLevelLimit));
        return;
      }

      m_GOBtnBuyByPep.SetActive(false);
      m_GOBtnBuyByGold.SetActive(false);

      if (task.m_Diamond > 0)
      {
        m_GOBtnBuyByDiamond.SetActive(true);
        m_LblDiamondCount.text = task.m_Diamond.ToString();
      }
      else
      {
        m_GOBtnBuyByDiamond.SetActive(false);
      }
    }

    // Reached only when no warning returned early; repositionNow makes the NGUI table lay its
    // children out again after the label changes.
    m_GOTipUnlock.SetActive(true);
    m_TblRewardHonor.gameObject.SetActive(true);
    m_LblWarning.gameObject.SetActive(false);
    m_LblRewardHonor.text = string.Format(COCLocalization.L.IET_ET_TIP_UNLOCK_REWARD, task.m_RewardHonor);
    m_TblRewardHonor.repositionNow = true;
	}

  void OnBuyClick()
  {
    // The entry's diamond price becomes payDiamondCount, which GemPromptBox displays and checks
    // against the balance.
    CConfirmUnlockEmpireTask callback = new CConfirmUnlockEmpireTask(mIndex, EvtEmpireTaskPurchaseTask.PurchaseType.Diamond, EmpireTaskPredefinedData.Instance.m_PurchaseData[mIndex].m_Diamond);
    BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(callback, COCLocalization.L.IET_ET_TIP_CONF_UNLOCK);
  }

  void OnBuyScoreClick()
  {
    // The pep price travels in the same callback type; GemPromptBox.UseStar calls Confirm without
    // a balance check.
    CConfirmUnlockEmpireTask callback = new CConfirmUnlockEmpireTask(mIndex, EvtEmpireTaskPurchaseTask.PurchaseType.Pep, EmpireTaskPredefinedData.Instance.m_PurchaseData[mIndex].m_Pep);
    BrareVioManager.instance.gemPrompUI.ConfirmUseStar(callback, COCLocalization.L.IET_ET_TIP_CONF_UNLOCK);
  }

  void OnBuyGoldClick()
  {
    EFGlobal.instance.dialogUI.InitComplex(OnConfirmGoldUnlock, COCLocalization.L.IET_ET_TIP_CONF_UNLOCK, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO);
  }

  /// <summary>
  /// False from the dialog does nothing; with enough gold, the gold is deducted here on the client.
  /// </summary>
  void OnConfirmGoldUnlock(bool ret)
  {
    if (ret)
    {
      EmpireTaskPurchaseData[] tasks = EmpireTaskPredefinedData.Instance.m_PurchaseData;
      EmpireTaskPurchaseData task = tasks[mIndex];
      int defaultGold = (int)task.m_Gold;

      XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
      if (bsm.HasEnoughResource(Resource.RESOURCE_Gold, -defaultGold))
      {
        bsm.ChangeResource(Resource.RESOURCE_Gold, -defaultGold, (int)eResourceAwardType.RE_DIRECT_TO_COFFER, true);

        EvtCmdCall cp = new EvtCmdCall();
        if (cp.setData(false))
        {
          WorseAgent.PushMessage(cp);
        }

        EvtEmpireTaskPurchaseTask task2 = new EvtEmpireTaskPurchaseTask(mIndex, EvtEmpireTaskPurchaseTask.PurchaseType.Gold);
      }
      else
      {
        // On a shortage, OnGoldExchange is registered; GemPromptBox.GemExchangeResource calls the
        // active scene manager's exchange delegate once and clears it.
        bsm.gemExchangeResDelegate = OnGoldExchange;
      }
    }
  }

  /// <summary>
  /// Pays gemNum diamonds for resourceNum of the resource, closes the gem prompt and reruns the
  /// gold confirmation with true so the unlock is retried; too few gems opens the gem shop panel
  /// instead.
  /// </summary>
  void OnGoldExchange(Resource resource, int gemNum, int resourceNum)
  {
    if (XCPlayerManager.instance.Player.GetGem() >= gemNum)
    {
      XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
      bsm.ChangeResource(Resource.RESOURCE_Diamond, -gemNum, (int)EFUtility.EXR(resource), true);
      bsm.ChangeResource(resource, resourceNum, -1, true);

      GemPromptBox gemPrompt = BrareVioManager.instance.gemPrompUI;
      gemPrompt.OnClickClose();

      OnConfirmGoldUnlock(true);
    }
    else
    {
      BrareVioManager.instance.gemPrompUI.EnterGemShop();
    }
  }

  // 钻石接口器，支付一个满足该接口的实例时使用远程验证，不另外实现防作弊。
  // 该接口的实现类，必须加Attribute PayByServerInterface。

  [PayByServerInterface]
  class CConfirmUnlockEmpireTask : GemPromptBox.IConfirmUseDiamond
  {
    /// <summary>
    /// Captured at click time; Confirm builds the purchase event from the index and type only,
    /// while mCount is exposed as payDiamondCount.
    /// </summary>
    int mIndex;
    EvtEmpireTaskPurchaseTask.PurchaseType mType;
    int mCount;
    public CConfirmUnlockEmpireTask(int index, EvtEmpireTaskPurchaseTask.PurchaseType type, int count)
    {
      mIndex = index;
      mType = type;
      mCount = count;
    }

    public void Confirm()
    {
      EvtEmpireTaskPurchaseTask task = new EvtEmpireTaskPurchaseTask(mIndex, mType);
    }
    
    public int payDiamondCount
    {
      get
      {
        return mCount;
      }
    }
  }
}

/*
 * Opens and closes the single blacksmith shop window, exposed through the static sInstance. create
 * instantiates the prefab under HeroUI's parent only when no instance exists, and Awake keeps the
 * first instance that wakes. Open reactivates a hidden window after checking the integrate tab,
 * and closing disables and destroys the object.
 */
using UnityEngine;

public class UIBlacksmithshopCreator : CocUIBase {
    static public UIBlacksmithshopCreator sInstance = null;

    public bool needSetTargetID = false;
	public string targetID = string.Empty;
    public UIPageNavigator pageNavigator; 

	public static void create() {
        PrefabAssets pa = null;
        // An existing instance makes create a no-op, so repeated calls never stack windows.
        if (null != sInstance) return;

        pa = LocalData<PrefabAssets>.Instance;
        sInstance = GameObject.Instantiate(pa.prefabBlacksmithshop) as UIBlacksmithshopCreator;
        sInstance.transform.parent = HeroUI.instance.transform.parent;
        sInstance.transform.localPosition = Vector3.zero;
        sInstance.transform.localScale = Vector3.one;
        sInstance.Open(true);
   }

    public void Open()
    {
        if (!gameObject.activeSelf)
        {
            var itUI = UIIntegrate.sInstance.ckIntegrate;
            itUI.IsChecked = true;
            // The tab's state handler is invoked by hand after IsChecked is set.
            UIIntegrate.sInstance.ckIntegrate.onStateChanged(itUI);
            gameObject.SetActive(true);
        }
        Open(true);
    }

    public void SetIntegrateTargetID(string id)
    {
        // Only recorded here; nothing in this class reads these fields.
        needSetTargetID = true;
        targetID = id;
    }

    
    #region overrides

	protected override void Awake() {
        // A second instance does not replace the first in sInstance.
        if (null == sInstance) {
            sInstance = this;
        }
    }

    #endregion


	#region UIEvents

    void OnCloseClick()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    void OnEnhanceHelpClick()
    {
        HelpLog.Init(HelpLog.HelpType.Enhance);
    }

    void OnOpenBag()
    {
        // The hero bag needs an active scene with a shrine; without one only a tip is shown.
        if (null == EFCamera.instance ||
            null == EFCamera.instance.activeSceneManager.shrine)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_NoHeroHint);
        }
        else
        {
            // The shop closes before the hero UI opens.
            OnCloseClick();
            HeroUI.Init(EFObjectID.HID_Centurion);
        }
    }

	#endregion
}

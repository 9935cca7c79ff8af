/*
 * Popup that shows a diamond cost and asks for confirmation. open shows the root and stores the
 * amount and a callback. Confirm passes the stored amount to the callback and then closes. Close
 * hides the root and drops the callback, so a later confirm cannot reuse the old one. The last
 * instance to wake is exposed through sInstance, which OnDestroy clears.
 */
using UnityEngine;

/// <summary>
/// 扩展背包容量的店内界面。
/// </summary>
public class UIExpansionBagsTester : MonoBehaviour {

    public GameObject rootUI;

    public UILabel txtInfo;
    public UIEventListener btnClosed;
    public UIEventListener btnConfirm;

    int mRequiredDiamonds = 0;
    System.Action<int> mCallback = null;

    public static UIExpansionBagsTester sInstance = null;

    // Use this for initialization
    void Awake () {
        sInstance = this;
    }

    void OnDestroy() {
        detachEvents();
        sInstance = null;
    }

    void Start () {
        attachEvents();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void open(int requiredDiamonds, System.Action<int> optionCallback)
    {
        rootUI.SetActive(true);
        mRequiredDiamonds   = requiredDiamonds;
        mCallback           = optionCallback;

        txtInfo.text = "Need "+requiredDiamonds + " Diamonds!";
    }

    void attachEvents()
    {
        // Button handlers are attached in Start and removed in OnDestroy.
        btnClosed.onClick   = onClosedClick;
        btnConfirm.onClick  = onConfirmClick;
    }

    void detachEvents()
    {
        btnClosed.onClick   = null;
        btnConfirm.onClick  = null;
    }

    void onClosedClick (GameObject go)
    {
        closed();
    }

    void onConfirmClick (GameObject go)
    {
        if (null != mCallback)
        {
            mCallback(mRequiredDiamonds);
        }
        closed();
    }

    void closed()
    {
        rootUI.SetActive(false);

        mCallback = null;
    }
}

/*
 * Shows a confirm box that reports the player's choice through a callback. Open stores the
 * callback, fills both labels and shows the box; UseDiamond passes 1 and OnCancel passes 0, and
 * both then close it. Closing clears the stored callback, so each Open yields at most one result.
 */
using UnityEngine;

public class UIItemPromptBox : MonoBehaviour
{
    public GameObject goRootUI;
    public UILabel txtInfo;
    public UILabel txtGem;

    private System.Action<int> mDgResult;
    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken instance.
    /// </summary>
    public  static UIItemPromptBox sInstance = null;

    void Awake()
    {
        sInstance = this;          
    }
    // Use this for initialization
    void Start ()
    {  
        OnClose();
    }
    // Update is called once per frame
    void Update()
    {
        if (goRootUI.activeSelf)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login")
            {
                OnClose();
            }
        }
    }
    /// <summary>
    /// 0 NOLL USE, 1 use crystal
    /// </summary>
    public void Open(System.Action<int> dgResult, string title,int gem)
    {
        mDgResult = dgResult;

        txtInfo.text = title;

        txtGem.text = string.Empty+gem;
        OnOpen();
    }
    void UseDiamond()
    {      
        if (null != mDgResult)
        {
            mDgResult(1);
        }
        OnClose();
    }
    void OnCancel()
    {
        if (null != mDgResult)
        {
            mDgResult(0);
        }
        OnClose();
    }
    void OnOpen()
    {
        goRootUI.SetActive(true);
    }
    void OnClose()
    {
        goRootUI.SetActive(false);
        mDgResult = null;
    }
}

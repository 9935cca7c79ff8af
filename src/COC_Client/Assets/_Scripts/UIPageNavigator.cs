/*
 * Tracks a zero-based current page out of a maximum and shows it one-based, as in 1/5. Previous
 * and next buttons wrap around at either end. The button handlers are hooked in Start and unhooked
 * in OnDestroy.
 */
using System;
using UnityEngine;

public class UIPageNavigator : MonoBehaviour
{
    public Action<int>  onPageChanged;
    public UILabel      txtPage;
    public UIEventListener btnPre;
    public UIEventListener btnNext;

    private int         mMaxPages;
    private int         mCurPage = 1;

    //----------------------------------------------------
    void Start()
    {
        attachEvents();
        refreshUI();
    }

    //----------------------------------------------------
    void OnDestroy()
    {
        detachEvents();
    }

    //----------------------------------------------------
    public int CurPage
    {
        get { return mCurPage; }
    }

    //----------------------------------------------------
    public void initPage(int max)
    {
        // Starts at page 0, which is shown as 1.
        initPage(0, max);
    }

    //----------------------------------------------------
    public void initPage(int cur, int max)
    {
        mCurPage = cur;
        mMaxPages = max;

        refreshUI();
    }

    //----------------------------------------------------
    public void refreshUI()
    {
        txtPage.text = "" + (mCurPage+1) + "/" + mMaxPages; 
    }

    //----------------------------------------------------
    private void attachEvents()
    {
        btnPre.onClick = onPreClick;
        btnNext.onClick = onNextClick;
    }

    //----------------------------------------------------
    private void detachEvents()
    {
        btnPre.onClick = null;
        btnNext.onClick = null;
    }

    //----------------------------------------------------
    private void onPreClick(GameObject go)
    {
        int orgPage = mCurPage;

        mCurPage--;
        // Stepping back from page 0 wraps to the last page, so with max 3 the label then reads
        // 3/3.
        if (mCurPage < 0)
        {
            mCurPage = mMaxPages - 1;
        }

        // The listener is told, and the label redrawn, only when the page actually moved and a
        // listener is set. With max 1, a click wraps back to the same page and nothing happens.
        if (orgPage != mCurPage && onPageChanged != null)
        {
            onPageChanged(mCurPage);
            refreshUI();
        }
    }

    //----------------------------------------------------
    private void onNextClick(GameObject go)
    {
        int orgPage = mCurPage;

        mCurPage++;
        // Stepping past the last page wraps to page 0.
        if (mCurPage >= mMaxPages)
        {
            mCurPage = 0;
        }

        if (orgPage != mCurPage && onPageChanged != null)
        {
            onPageChanged(mCurPage);
            refreshUI();
        }
    }
}

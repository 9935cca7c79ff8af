/*
 * Speed-up panel that initializes every speed-up button for one building. After 0.3 seconds it
 * repositions the grid, so the layout follows which buttons Init left active.
 */
using System.Collections;
using UnityEngine;

public class BuildSpeedUpUI : CocUIBase
{
    public BuildSpeedButton[] btnSpeedUps;
    public UIGrid mGridRoot;

    public void Init(EFBuilding build)
    {
        foreach (BuildSpeedButton cf in btnSpeedUps)
        {
            cf.Init(build);
        }
        StartCoroutine(WaitAndPrint());
    }

    IEnumerator WaitAndPrint()
    {
        yield return new WaitForSeconds(0.3f);
        mGridRoot.Reposition();
    }

    void OnClickClose()
    {
        gameObject.SetActive(false);
    }
}

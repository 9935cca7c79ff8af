/*
 * On every frame, hides the resource panel when curName is "TopView" or "TopQTrain". Otherwise it
 * shows the panel and refreshes the event score, food and gem labels from player data.
 */
using UnityEngine;

public class UpdateResource : MonoBehaviour
{
    public UILabel txtRed;
    public UILabel txtFood;
    public UILabel txtGem;
    public GameObject resourcePart;
    public string curName;

    void Update()
    {
        if (curName == "TopView" || curName == "TopQTrain")
        {
            resourcePart.SetActive(false);
        }
        else
        {
            resourcePart.SetActive(true);
            txtRed.text  = EmpireTaskExtraData.Instance.EventScore.ToString();
            txtFood.text = XCPlayerManager.instance.Player.GetFood().ToString();
            txtGem.text = XCPlayerManager.instance.Player.GetGem().ToString();
        }
    }
}

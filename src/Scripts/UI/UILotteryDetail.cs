/*
 * One row in the lottery detail list whose background red deepens with its index.
 */
using UnityEngine;

public class UILotteryDetail : MonoBehaviour {
    public UILabelEx guestName;
    public UILabelEx guestGuildName;
    public UISprite  guestGuildIcon;
    public UILabelEx giftCount;
    public UISprite backGround;

	void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitLotteryDetail(UILotteryMachine machine,int Index)
    {
        // Red goes from 0.47 at index 0 to 0.67 at index 5 and 0.86 at index 10. Higher indices
        // stay at 0.86 because Lerp clamps its factor.
        backGround.color = new Color(Mathf.Lerp(0.47058824f, 0.8627451f, Index / 10f), 0, 0);
    }

    void OnClick()
    {
        Debug.LogError("23123123123");
    }
}

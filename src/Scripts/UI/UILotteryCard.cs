/*
 * One card in the lottery list. It starts with the light object shown. InitLotteryCard stores the
 * owning machine, which a click then asks to open the detail panel, so the card must be
 * initialized before it is clicked.
 */
using UnityEngine;

public class UILotteryCard : MonoBehaviour {
    public GameObject lightObject;
    public GameObject darkObject;
    public UILabelEx hostName;
    public UILabelEx hostGuildName;
    public UISprite  hostGuildIcon;
    public UILabelEx giftCount;
    public UILabelEx giftWord;
    public UILabel messageTime;

    private UILotteryMachine mLotteryMachine = null;

    void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {
        lightObject.SetActive(true);
        darkObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void InitLotteryCard(UILotteryMachine machine)
    {
        mLotteryMachine = machine;
    }
    
    void OnClick()
    {
        mLotteryMachine.OpenLotteryDetail();
    }
}

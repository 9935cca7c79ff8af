using UnityEngine;

public class UIInfoClick : MonoBehaviour {
	bool isInfo;
	// Use this for initialization
	void Start () {
		isInfo = false;
		GetComponent<ShopItemCardAnimation>().Reset();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init(){
		isInfo = false;
		GetComponent<ShopItemCardAnimation>().Reset();
	}
		
	public void OnClickInfo(){
		isInfo = !isInfo;	
		GetComponent<ShopItemCardAnimation>().PlayAnimation(isInfo);
	}
}

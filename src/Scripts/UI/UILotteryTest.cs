using UnityEngine;

public class UILotteryTest : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnGUI()
    {
    }
}

/*
 * Test scene script that sets up the singletons in Awake and loads the ItemFactory scene when the
 * bag handler runs. The nested AA class holds Worse-typed fields filled from plain numeric
 * literals through implicit conversions.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStrengthenViewTest : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        XCSingletonManager.Init();
    }

    void Start () {
    }

    void OnDestroy () {

    }
	
	// Update is called once per frame
	void Update () {
	    
	}
	
	private void onEnterBagClick (GameObject go)
	{
        UnityEngine.SceneManagement.SceneManager.LoadScene("ItemFactory");
	}

    public class AA
    {
        public WorseInt id  = 10;
        public WorseFloat age = 20.9f;
        public WorseFloat[] nums = {1, 2, 3, 4};
        public List<WorseFloat> lsts = new List<WorseFloat>{10, 20, 30, 40}; 
    }
}

using UnityEngine;

public class FortuneButton : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
  {
	}
	
	void OnFortuneClick()
  {
    UIFortune.instance.ShowFortune();
	}
}

/*
 * Test component with an empty OnGUI and a private method that opens a fixed web address.
 */
using UnityEngine;
using ValvaTix;
public class UIFortuneTest : MonoBehaviour 
{
	void OnGUI () 
	{
	}
	
	void openURL ()
	{
		Application.OpenURL("http://file.liqucn.com/upload/2011/diannaoduan/APKSetup_liqucn.com.exe");
	}
}

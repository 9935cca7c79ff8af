/*
 * Shows Config.Version in the UILabel on the same object, if there is one.
 */
using UnityEngine;

public class VersionLabel : MonoBehaviour {

	
	void Start ()
	{
        UILabel label = gameObject.GetComponent<UILabel>();

        if (label != null)
        {
            label.text = Config.Version;
        }
	}

}

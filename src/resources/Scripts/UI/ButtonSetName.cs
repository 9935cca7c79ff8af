/*
 * When mEnable is set, a click opens an input dialog whose confirmation goes to
 * OnClickInputNameOK.
 */
using UnityEngine;

public class ButtonSetName : MonoBehaviour
{
    internal bool mEnable;

	private void OnClick()
	{
        if (mEnable)
		    EFGlobal.instance.dialogUI.InitInput(EFGameManager.instance.OnClickInputNameOK, COCLocalization.L.DC_INPUTNAME, string.Empty);
	}
}

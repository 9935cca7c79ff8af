/*
 * Shows a simple dialog with localized tip text when clicked. An empty tip id does nothing, and an
 * empty title id uses DC_TITLE.
 */
using UnityEngine;

public class Tip : MonoBehaviour
{
	public string m_TipId;
	public string m_TitleId;

	public void OnClick()
	{
		string title;
		if (string.IsNullOrEmpty(m_TipId))
			return;
		if (string.IsNullOrEmpty(m_TitleId))
			title = COCLocalization.L.DC_TITLE;
		else
			title = COCLocalization.L.GetString(m_TitleId);
		string msg = COCLocalization.L.GetString(m_TipId);
		EFGlobal.instance.dialogUI.InitSimple(msg, title);
	}
}

/*
 * Fills one help entry by looking up localized title and message keys built from the given
 * prefixes and the same two-digit id.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class HelpCardUI : MonoBehaviour 
{
	public UILabel 		txtTitle;
	public UILabel 		txtMessage;

	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////
	
	public void Init(int id, string prefixTitle, string prefixDescrption)
	{
		string number = id.ToString("D2");	//D+2表示兩位正整數，不足兩位前補零
		// Example: id 7 becomes 07, so both lookups use their own prefix followed by 07.
		txtTitle.text = COCLocalization.L.GetString(prefixTitle+number);
		txtMessage.text = COCLocalization.L.GetString(prefixDescrption+number);
	}
}

/*
 * Two label components that rebuild their UILabel text when they receive OnUpdateLanguage, so the
 * text follows the current language. A level of zero or less leaves the level out.
 */
using UnityEngine;

public class UpdateObjectLevelLabel : MonoBehaviour
{
	[System.NonSerialized]
	public int level = -1;

	void OnUpdateLanguage()
	{
		// For example, level 5 gives the localized level word, a space, then "5".
		if (level > 0)
		{
			GetComponent<UILabel>().text = COCLocalization.L.IBI_LEVEL + " " + level.ToString();
		}
		else
		{
			GetComponent<UILabel>().text = string.Empty;
		}
	}
}

public class UpdateObjectNameLabel : MonoBehaviour
{
	[System.NonSerialized]
	public string name;
	[System.NonSerialized]
	public int level = -1;

	/// <summary>
	/// With name "X" and level 3, the label shows the localized X followed by the level in
	/// parentheses. A null name blanks the label.
	/// </summary>
	void OnUpdateLanguage()
	{
		if (name != null)
		{
			if (level > 0)
			{
				GetComponent<UILabel>().text = COCLocalization.L.GetString(name) + " (" + COCLocalization.L.IBI_LEVEL + " " + level + ")";
			}
			else
			{
				GetComponent<UILabel>().text = COCLocalization.L.GetString(name);
			}
		}
		else
		{
			GetComponent<UILabel>().text = string.Empty;
		}
	}
}

/*
 * One editable row of an army list. It holds a soldier type, count and level, shows them in a
 * popup and two inputs, and hands removal back to its DebugSoldierMain.
 */
using UnityEngine;

public class DebugSoldierCard : MonoBehaviour
{
	public UIPopupList soldierList;
	public UIInput lblNum;
	public UIInput lblLevel;
	private DebugSoldierMain mMainScript;

	public int SoldierType;
	public int SoldierNum;
	public int SoldierLevel;

	public void InitDebugSoldierCard(DebugSoldierMain mainScript, int type = 202, int num = 1, int level = 1)
	{
		mMainScript = mainScript;
		SoldierType = type;
		SoldierNum = num;
		SoldierLevel = level;
		
		// Types start at 202, so the popup item at index type - 202 is selected. A type outside
		// the item range throws.
		soldierList.selection = soldierList.items[type - 202];
		lblNum.text = num.ToString();
		lblLevel.text = level.ToString();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnSelectionChange(string select)
	{
		int index = 0;
		for (int i = 0; i < soldierList.items.Count; i++)
		{
			if (select == soldierList.items[i])
			{
				index = i;
				break;
			}
		}
		// A selection that matches no item leaves index 0, which maps to type 202.
		SoldierType = index + 202;
	}

	void OnSubmitLevel(string input)
	{
		if (string.IsNullOrEmpty(input))
		{
			return ;
		}

		int level;
		if (int.TryParse(input, out level))
		{
			SoldierLevel = level;
		}
	}

	void OnSubmitNum(string input)
	{
		if (string.IsNullOrEmpty(input))
		{
			return ;
		}
		
		int num;
		if (int.TryParse(input, out num))
		{
			SoldierNum = num;
		}
	}

	void OnClickRemove()
	{
		mMainScript.OnClickRemove(gameObject);
	}
}

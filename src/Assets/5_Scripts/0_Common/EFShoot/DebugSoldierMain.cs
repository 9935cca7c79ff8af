/*
 * Debug panel for the army of the selected EmpireCastle. OnClickGet replaces the cards with one
 * DebugSoldierCard per ArmyData from the castle. The user can then edit, add or remove cards, and
 * OnClickOK turns the cards back into ArmyData in armyList before showing the castle's recounted
 * housing. Every card is registered in cardList, which is the only source OnClickOK reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugSoldierMain : MonoBehaviour {

	public UILabel soldierInfo;
	public GameObject card;
	public UIGrid grid;
	private List<DebugSoldierCard> cardList = new List<DebugSoldierCard>();
	private List<ArmyData> armyList = new List<ArmyData>();
	// Use this for initialization
	void Start () {
		cardList.Clear();
	}
	
	void OnDestroy()
	{

	}

	void Update () {
	
	}

	void OnClickGet()
	{
		RemoveAll();
		Debug.LogError("RemoveAll");
		// Both Get and OK find the castle from the scene's current selection, so the selection
		// must stay on the castle between the two calls. If the selection is not a castle, Get
		// shows Empty.
		int armyId = EFCamera.instance.activeSceneManager.Selected.GetComponent<EFObject>().uID;
		EmpireCastle empire = EFCamera.instance.activeSceneManager.GetObjectFromID(armyId) as EmpireCastle;
		if (empire != null)
		{
			Debug.LogError("EmpireCastleData" + empire.militaryList);
			armyList = empire.militaryList;
			for (int i = 0; i < armyList.Count; i++)
			{
				GameObject go = Instantiate(card) as GameObject;
				go.transform.parent = grid.transform;
				go.transform.localScale = Vector3.one;
				cardList.Add(go.GetComponent<DebugSoldierCard>());
				go.GetComponent<DebugSoldierCard>().InitDebugSoldierCard(this, armyList[i].avatar_id, armyList[i].num, (int)armyList[i].level);
				grid.repositionNow = true;
			}
			Debug.LogError("repositionNow");
			soldierInfo.text = empire.curHoursed + "/" + empire.housingSpace;
		}
		else
		{
			soldierInfo.text = "Empty";
		}
	}

	void OnClickOK()
	{
		int armyId = EFCamera.instance.activeSceneManager.Selected.GetComponent<EFObject>().uID;
		EmpireCastle empire = EFCamera.instance.activeSceneManager.GetObjectFromID(armyId) as EmpireCastle;
		if (empire != null)
		{
			// The cards are first copied into a temporary list; only then is armyList cleared and
			// refilled. This keeps the list object that armyList points to and changes it in
			// place.
			List<ArmyData> tmpList = new List<ArmyData>();
			for (int i = 0; i < cardList.Count; i++)
			{
				ArmyData data = new ArmyData();
				data.avatar_id = cardList[i].SoldierType;
				data.num = cardList[i].SoldierNum;
				data.level = (WorseInt)cardList[i].SoldierLevel;
				tmpList.Add(data);
			}
			armyList.Clear();
			for (int i = 0; i < tmpList.Count; i++)
			{
				armyList.Add(tmpList[i]);
			}
			int housed = empire.CalcCurHoused();
			soldierInfo.text = housed + "/" + empire.housingSpace;
		}
	}
	
	void OnClickAdd()
	{
		GameObject go = Instantiate(card) as GameObject;
		go.transform.parent = grid.transform;
		cardList.Add(go.GetComponent<DebugSoldierCard>());
		go.GetComponent<DebugSoldierCard>().InitDebugSoldierCard(this);
		grid.repositionNow = true;
	}

	public void OnClickRemove(GameObject removeCard)
	{
		DebugSoldierCard tmp = removeCard.GetComponent<DebugSoldierCard>();
		cardList.Remove(tmp);
		Destroy(removeCard);
		// Destroy takes effect later in the frame, so the grid is repositioned after a short
		// delay, once the removed card is gone.
		StartCoroutine(WaitAndPrint(0.3f));
	}

	IEnumerator WaitAndPrint(float time)
	{
		yield return new WaitForSeconds(time);
		grid.repositionNow = true;
	}

	private void RemoveAll()
	{
		for (int i = 0; i < cardList.Count; i++)
		{
			Destroy(cardList[i].gameObject);
		}
		cardList.Clear();
	}

	public void Clear()
	{
		RemoveAll();
		armyList.Clear();
	}
}

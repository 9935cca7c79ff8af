/*
 * Drives the task view of the city-war panel. Start hides the content and requests power tasks
 * from the server. When the request succeeds, AfterInit rebuilds the task cards from
 * CityWar2Data.Instance.Tasks, or shows the empty-task part when there are none. It then rebuilds
 * three force ranking cards. Both card lists are destroyed and cleared before rebuilding, so
 * repeated callbacks do not stack duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class CW2TaskMain : MonoBehaviour 
{
	public GameObject prefabForceTask;
	public GameObject prefabForceRank;
	public UICenterGrid taskGrid;
	public UIGrid rankGrid;
	public GameObject contextPart;
	public GameObject taskPart;
	public GameObject emptyTaskPart;

	private List<CW2ForceTaskCard> mTaskCardList = new List<CW2ForceTaskCard>();
	private List<ForceRankCard> mRankCardList = new List<ForceRankCard>();



	void Start()
	{
		// Kept hidden until the task data has arrived; on failure it stays hidden.
		contextPart.SetActive(false);
		new ValvaTix.EvtGetPowerTask(AfterInit);
	}


	public void AfterInit(bool ret)
	{
		if(ret)
		{
			contextPart.SetActive(true);

			// Old cards are removed before new ones are built from the shared data.
			foreach(CW2ForceTaskCard card in mTaskCardList)
			{
				Destroy(card.gameObject);
			}
			mTaskCardList.Clear();

			List<ForceTaskData> taskList = CityWar2Data.Instance.Tasks;
			// Exactly one of taskPart and emptyTaskPart ends up active.
			if (taskList.Count > 0)
			{
				foreach(ForceTaskData data in taskList)
				{
					CW2ForceTaskCard card = ((GameObject)GameObject.Instantiate(prefabForceTask)).GetComponent<CW2ForceTaskCard>();
					card.transform.parent = taskGrid.transform;
					card.transform.localScale = Vector3.one;
					card.transform.localPosition = Vector3.zero;
					// Each card reads its own ForceTaskData; the grid recentres them once all are
					// added.
					card.Init(data);
					mTaskCardList.Add(card);
				}
				taskGrid.repositionNow = true;
				taskPart.SetActive(true);
				emptyTaskPart.SetActive(false);
			}
			else
			{
				taskPart.SetActive(false);
				emptyTaskPart.SetActive(true);
			}


			foreach (ForceRankCard rank in mRankCardList)
			{
				Destroy(rank.gameObject);
			}
			mRankCardList.Clear();

			// The three cards cover the force IDs from ID_ForceEmpire to ID_ForceEmpire + 2, in
			// consecutive enum order.
			for (int i = 0; i < 3; i++)
			{
				ForceRankCard card = ((GameObject)GameObject.Instantiate(prefabForceRank)).GetComponent<ForceRankCard>();
				card.transform.parent = rankGrid.transform;
				card.transform.localScale = Vector3.one;
				card.transform.localPosition = Vector3.zero;
				card.Init(EFObjectID.ID_ForceEmpire + i);
				mRankCardList.Add(card);
			}
			rankGrid.repositionNow = true;
		}
	}
}

/*
 * A popup that lists quick battle records. InitLogs must store the array before the object is
 * enabled, because OnEnable builds the rows from it. The rows stack downward from y = 50, 55 units
 * apart, and the opponents' AP changes add up into a signed total. OnDisable drops both the array
 * and the rows, so each showing needs a new InitLogs.
 */
using UnityEngine;
using ValvaTix.Replay;

public class FastLog : MonoBehaviour {
	
	public GameObject FastLogInfoPrefab;
	public GameObject FastLogInfoParent;
	
	public UILabel TotleReputPoint;

	private Record[] _logs = null;
    
    void OnEnable()
    {
        int totleRepute = 0;
        Record[] logs = _logs;
        // Nothing is built and the total label is left as it was when no records were stored.
        if(Utility.IsNullOrEmpty(logs))
            return;

        Transform parent = FastLogInfoParent.transform;
        FastLogInfo prefab = FastLogInfoPrefab.GetComponent<FastLogInfo>();
        float yOffset = 50f;

        foreach(Record fl in logs)
        {
            FastLogInfo fi = CocUIUtility.CreateInstance<FastLogInfo>(prefab, parent, new Vector3(0f,yOffset,0f));
            fi.SetFastLogInfo(fl);
            fi.gameObject.SetActive(true);
            yOffset -= 55f;
            totleRepute += fl.Opponent.APChange;
        }
        // Positive totals get an explicit plus sign, such as +12; zero and negative values print
        // as they are.
        TotleReputPoint.text = totleRepute > 0 ? "+" + totleRepute : totleRepute.ToString();
    }

	void OnDisable()
	{
        _logs = null;
        Utility.ClearChildren(FastLogInfoParent.transform);
	}
	
	void OnClickClose()
	{
		gameObject.SetActive (false);

        EFGameManager.instance.NeedFastBattleLog = false;
	}

	internal void InitLogs(Record[] fastLogs)
	{
        _logs = fastLogs;
	}
}

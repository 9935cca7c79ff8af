using UnityEngine;
using ValvaTix.Replay;

public class FastLogInfo : MonoBehaviour {

	public UISprite sprHead;
	public UILabel lblPlayerName;
	public UILabel lblTime;
	public UILabel lblResult;

	/// <summary>
	/// Fills one row from the record's opponent: avatar, name, seconds elapsed (server timestamp
	/// minus record time) and the AP change signed like +5 or -3.
	/// </summary>
	internal void SetFastLogInfo(Record r)
	{
		Record.Player p = r.Opponent;

		LogoData.SetLogoDataIcon(sprHead, p.Head, 50f);		
		lblPlayerName.text = p.Name;
		lblTime.text = EFUtility.ConvertToString((int)(EFGlobal.ServerTimeStamp - r.Time));

        int chg = p.APChange;
		lblResult.text = chg > 0 ? "+"  + chg : chg.ToString();
	}
}

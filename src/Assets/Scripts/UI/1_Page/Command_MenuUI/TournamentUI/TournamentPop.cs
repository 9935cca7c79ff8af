/*
 * Level-up popup that shows the old and new rank icons and names, plays its animation and hides
 * itself five seconds later. PopUp starts a coroutine, so the object must already be active, which
 * is why TournamentUI activates it before calling.
 */
using UnityEngine;
using System.Collections;
public class TournamentPop: MonoBehaviour 
{
    public TournamentIcon levelBeforeIcon;
    public UILabelEx lblBefore;
    public TournamentIcon levelAfterIcon;
    public UILabelEx lblAfter;
    public Animation anim;
	#region Develop
	
	public void PopUp()
	{
        levelBeforeIcon.SetIcon((int)XCPlayerManager.instance.Player.mTournamentOldRank);
        levelAfterIcon.SetIcon((int)XCPlayerManager.instance.Player.mTournamentRank);

        lblBefore.text = TournamentAssets.Instance.GetRankText((int)XCPlayerManager.instance.Player.mTournamentOldRank);
        lblAfter.text = TournamentAssets.Instance.GetRankText((int)XCPlayerManager.instance.Player.mTournamentRank);
        anim.Play();
        StartCoroutine(WaitAndPrint(5f));
    }
    IEnumerator WaitAndPrint(float waitTime) 
    {
        // In Unity, deactivating the object also stops this coroutine, so closing the popup early
        // cancels the timed hide.
        yield return new WaitForSeconds(waitTime);
        this.gameObject.SetActive(false);
    }
	
	#endregion
}

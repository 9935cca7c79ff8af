/*
 * One clickable entry in the feedback history list. InitTitle stores its list index, its title and
 * the object that receives its clicks. The "new" badge shows only for entries that have been dealt
 * with but not yet read, and a click hides it after sending FeedbackInfoClick with the index to
 * the parent.
 */
using UnityEngine;

public class FeedBackInfo : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel newLabel;
	string mTitle = "";

	int titleIndex;
	GameObject parentObject;

	public void InitTitle(int index , string title , bool isRead , bool isDealed ,GameObject parent)
	{
		bool isShowNewLabel = false;
		
		if(!isRead && isDealed)
		{
			isShowNewLabel = true;
		}
		titleIndex = index;
		titleLabel.text = title;
		mTitle = title;
		parentObject = parent;
		if(isShowNewLabel)
		{
			newLabel.gameObject.SetActive(true);
		}
		else
		{
			newLabel.gameObject.SetActive(false);
		}
	}
    public void ChangeTextColor(bool isSelect)
    {
        if(isSelect)
        {
            titleLabel.text = mTitle;
        }
        else
        {
            // The NGUI colour tag greys unselected titles; the plain title is kept in mTitle so
            // that tags never pile up.
            titleLabel.text = "[777777]" + mTitle + "[-]";
        }
    }
	void OnSelectClick()
	{
		parentObject.SendMessage("FeedbackInfoClick" , titleIndex);
		newLabel.gameObject.SetActive(false);
	}
	void Start () {
	
	}
	
	void Update () {
	
	}
}

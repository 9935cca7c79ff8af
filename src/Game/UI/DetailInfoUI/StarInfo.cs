/*
 * Shows the first starValue / 10 star sprites and hides the rest, so a value of 23 shows two
 * stars.
 */
using UnityEngine;

public class StarInfo : MonoBehaviour {
	public UISprite[] curStarIcon;

	public void Init(int starValue)
	{
		int totalLevel = starValue / 10;
		for(int i = 0; i < curStarIcon.Length; i++)
		{
			if(i+1 <= totalLevel)
				curStarIcon[i].gameObject.SetActive(true);
			else
				curStarIcon[i].gameObject.SetActive(false);
		}
	}
}

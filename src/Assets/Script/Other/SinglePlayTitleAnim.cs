/*
 * Each time the object is enabled, it moves back to orgPos and restarts its position tween after
 * two seconds; disabling cancels any pending wait.
 */
using UnityEngine;
using System.Collections;

public class SinglePlayTitleAnim : MonoBehaviour
{

	public TweenPosition anim;
	public Vector3 orgPos;
	
	void Start()
	{

		anim.enabled = false;
		transform.localPosition = orgPos;


	}

	void OnEnable()
	{
		StartCoroutine(WaitAndPrint(2.0f));
		transform.localPosition = orgPos;
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}



	IEnumerator WaitAndPrint(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		anim.enabled = true;
		anim.Reset();
	}
}

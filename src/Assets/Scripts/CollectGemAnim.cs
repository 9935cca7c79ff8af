/*
 * Shows a collected-gem amount with a one-shot animation and hides itself once that animation
 * stops playing.
 */
using UnityEngine;

public class CollectGemAnim : MonoBehaviour
{
	public Animation collectGemAnim;

	public UILabel txtNumber;

	private void Start()
	{
	}

	private void Update()
	{
		if (!this.collectGemAnim.isPlaying)
		{
			base.gameObject.SetActive(false);
		}
	}

	public void Play(int num)
	{
		this.txtNumber.text = num.ToString();
		base.gameObject.SetActive(true);
		this.collectGemAnim.Play();
	}
}

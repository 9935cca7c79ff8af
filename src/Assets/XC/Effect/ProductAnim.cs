/*
 * Adds a production effect object that SetProductState switches directly; it is forced off before
 * the destroyed or upgrading state is applied, and SetIdle leaves it unchanged.
 */
using UnityEngine;

public class ProductAnim : ObjectAnim
{
	public GameObject ProductEffect;
	
	public void SetProductState(bool on)
	{
		ProductEffect.SetActive(on);
	}
	
	public override void SetDestory()
	{
		ProductEffect.SetActive(false);
		base.SetDestory();
	}
	
	public override void SetInUpdate()
	{
		ProductEffect.SetActive(false);
		base.SetInUpdate();
	}
}

/*
 * Dropping a dragged object that carries a HeroPvPArrange here removes that arrangement; other
 * drops do nothing.
 */
using UnityEngine;
using EZProtocol;

public class HeroPvPCheckArea : MonoBehaviour
{
	private void OnDrop(GameObject goDrag)
	{
		HeroPvPArrange component = goDrag.GetComponent<HeroPvPArrange>();
		if (!(component != null))
		{
			return;
		}
	
		component.RemoveArrange();
	}
}

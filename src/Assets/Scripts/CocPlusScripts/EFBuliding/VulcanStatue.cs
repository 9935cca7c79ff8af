/*
 * A defence building whose upgrade completion adds nothing beyond its base class.
 */
using UnityEngine;

public class VulcanStatue : Defence
{
	public VulcanStatue()
	{
	}
	
    protected override void CompleteUpgrade()
    {
		base.CompleteUpgrade();
    }
}

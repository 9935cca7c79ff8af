/*
 * Disabling grays m_Target and switches off this object's own BoxCollider, and enabling reverses
 * both. Child colliders are left alone, and a missing collider is skipped.
 */
using UnityEngine;

/// <summary>
/// 涉及颜色的UI失效.
/// eg. 失效的科技.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Disabled")]
public class UIDisabled : MonoBehaviour
{
	public UIWidget m_Target;

	public void Enable ()
	{
		this.m_Target.grayScale = 0f;

		// 考虑到有的子节点也是按钮, 所以关闭时只能关闭自身的点击事件
		BoxCollider bc = this.GetComponent<BoxCollider>();
		if(bc != null) bc.enabled = true;
	}

	public void Disable ()
	{
		this.m_Target.grayScale = 1f;
		
		BoxCollider bc = this.GetComponent<BoxCollider>();
		if(bc != null) bc.enabled = false;
	}
}

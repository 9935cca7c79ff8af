/*
 * Grays or restores every widget in m_Targets and tracks that state in _d.
 */
using UnityEngine;

/// <summary>
/// 涉及颜色的UI失效.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Disabled 2")]
public class UIDisabled2 : MonoBehaviour
{
	public UIWidget[] m_Targets;

	private bool _d = false;
	public bool IsDisabled
	{
		get{return _d;}
		set{
			// Setting the same value again does nothing. Enable and Disable also set _d, so
			// calling them directly keeps IsDisabled in step.
			if(_d == value)	return;
			
			if(value){
				Disable();
			}
			else{
				Enable();
			}
			_d = value;
		}
	}
	
	public virtual void Enable ()
	{		
		foreach(var t in m_Targets)
		{
			t.grayScale = 0f;
		}
		_d = false;
	}
	
	public virtual void Disable ()
	{		
		foreach(var t in m_Targets)
		{
			t.grayScale = 1f;
		}		
		_d = true;
	}
}

/*
 * Highlights the m_Targets widgets inherited from UIDisabled2 while the button is pressed or
 * hovered. Their brightness is set to m_Brightness clamped to 0..1, so 1.4 becomes 1, and returns
 * to 0 on release or exit.
 */
using UnityEngine;

/// <summary>
/// Придает кнопке новое поведение.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Button Ex 2")]
public class UIButtonEx2 : UIDisabled2
{
	public float m_Brightness = 0.5f;
	
	void OnPress (bool isPressed)
	{
		if(isPressed)
		{
			float v = Mathf.Clamp01(m_Brightness);
			foreach(var b in m_Targets)
			{
				b.brightness = v;
			}
		}
		else
		{
			foreach(var b in m_Targets)
			{
				b.brightness = 0f;			
			}
		}
	}
	
	void OnHover (bool isOver)
	{
		if(isOver)
		{
			float v = Mathf.Clamp01(m_Brightness);
			foreach(var b in m_Targets)
			{
				b.brightness = v;
			}
		}
		else
		{
			foreach(var b in m_Targets)
			{
				b.brightness = 0f;			
			}
		}
	}
	
	void OnEnable()
	{
		// Re-enabling clears any brightness left over from before.
		if(m_Targets != null)
		{
			foreach(var b in m_Targets)
				b.brightness = 0f;
		}
	}
}

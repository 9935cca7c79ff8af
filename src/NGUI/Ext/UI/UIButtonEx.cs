/*
 * Brightens the inherited m_Target to m_Brightness, clamped to 0–1, while the control is pressed
 * or hovered, and resets it to 0 on release, on hover exit and on enable.
 */
using UnityEngine;

/// <summary>
/// Придает кнопке новое поведение.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Button Ex")]
public class UIButtonEx : UIDisabled
{
	public float m_Brightness = 0.5f;

	void OnPress (bool isPressed)
	{
		if(isPressed)
		{
			m_Target.brightness = Mathf.Clamp01(m_Brightness);
		}
		else
		{
			m_Target.brightness = 0f;			
		}
	}

	void OnHover (bool isOver)
	{
		if(isOver)
		{
			m_Target.brightness = Mathf.Clamp01(m_Brightness);
		}
		else
		{
			m_Target.brightness = 0f;			
		}
	}

	void OnEnable()
	{
		if(m_Target != null)
		{
			m_Target.brightness = 0f;
		}
	}
}

/*
 * Holds inspector-assigned bar, label, animation and resource references; Start and Update are
 * empty.
 */
using ValvaTix;
using UnityEngine;

public class EmpireChallengeResourceBar : MonoBehaviour
{
	public UIFilledSprite m_Bar;
	public UILabel m_Value;
	public Animation m_Animation;

	public Resource m_Resource;

	void Start()
	{

	}

	void Update()
	{

	}
}

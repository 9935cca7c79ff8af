/*
 * Caches the attached UIWidget in Start and marks it changed with MarkAsChangedLite on every
 * frame.
 */
using UnityEngine;

public class TutArrow : MonoBehaviour
{
    private UIWidget m_ArrowWidget;

    void Start()
    {
        m_ArrowWidget = GetComponent<UIWidget>();    
    }	
	
	void Update ()
    {
        m_ArrowWidget.MarkAsChangedLite();
    }
}

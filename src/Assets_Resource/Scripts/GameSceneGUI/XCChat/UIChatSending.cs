/*
 * Animates a sending indicator: the fill grows from one side during even seconds and shrinks from
 * the other during odd ones, e.g. at 3.25 s it is inverted at 0.75.
 */
using UnityEngine;

public class UIChatSending : MonoBehaviour 
{
    public UISprite m_Progress;
	// Update is called once per frame
	void Update () 
    {
        float progress = Time.realtimeSinceStartup;
        int i = (int)progress;
        progress -= i;
        if( ( i & 1 ) == 0 )
        {
            if ( m_Progress.invert )
            {
                m_Progress.invert = false;
            }
            m_Progress.fillAmount = progress;
        }
        else
        {
            if ( !m_Progress.invert )
            {
                m_Progress.invert = true;
            }
            m_Progress.fillAmount = 1 - progress;
        }
	}
}

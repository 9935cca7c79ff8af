/*
 * Base class for list-row cards. Init fills the points, level, name and optional banner, stores
 * the parent UI that receives click messages, and registers the card with the draggable panel two
 * levels up. SetStyle recolours the background and divider lines for style 0, 1 or 2.
 */
using UnityEngine;

public abstract class EmpireDetailCardUI : MonoBehaviour 
{
	public UILabel	m_EmpirePoint;
	public UILabel	m_LblLevel;
	public UISprite	m_EmpireIcon;
	public UILabelEx	m_MainName;
	public UISprite	m_Background;
	public UISprite[]	m_Line;

	protected EmpireAndRankUI	mMessageReceiver;

	static protected readonly Color	oddBGColor = new Color(0.83f,0.83f,0.83f,1.0f);
	static protected readonly Color	evenBGColor = new Color(0.93f,0.93f,0.93f,1.0f);
	static protected readonly Color	oddLineColor = new Color(0.63f,0.63f,0.63f,1.0f);
	static protected readonly Color	evenLineColor = new Color(1.0f,1.0f,1.0f,1.0f);
	static protected readonly Color	myBGColor = new Color(0.486f,0.894f,1.0f,1.0f);
	static protected readonly Color  myLineColor = new Color(0.0f,0.553f,0.698f,1.0f);

	protected void Init(string mainName,string empireBanner,int level,int empirePoint, EmpireAndRankUI msgRecver)
	{
		m_EmpirePoint.text = empirePoint.ToString ();
		m_LblLevel.text = level.ToString ();
		
		if(m_EmpireIcon != null)
		{
			if(empireBanner != null)
			{
				// MakePixelPerfect can change the transform scale, so the scale read beforehand is
				// put back.
				Vector3 scale = m_EmpireIcon.transform.localScale;
				m_EmpireIcon.gameObject.SetActive(true);
				m_EmpireIcon.spriteName = empireBanner;
				m_EmpireIcon.MakePixelPerfect();
				m_EmpireIcon.transform.localScale = scale;
			}
			else
			{
				m_EmpireIcon.gameObject.SetActive(false);
			}
		}
		
		m_MainName.text = mainName;
		mMessageReceiver = msgRecver;
		CocUIUtility.SetDraggablePanel (this, transform.parent.parent.GetComponent<UIDraggablePanel> ());
	}
	
	protected void SetStyle(int i)
	{
		// Values other than 0, 1 or 2 leave the colours unchanged. The subclasses pass index
		// parity, or 2 for the viewer's own row.
		switch(i)
		{
		case 0:
			m_Background.color = evenBGColor;
			foreach(UISprite spr in m_Line)
			{
				spr.color = evenLineColor;
			}
			break;
		case 1:
			m_Background.color = oddBGColor;
			foreach(UISprite spr in m_Line)
			{
				spr.color = oddLineColor;
			}
			break;
		case 2:
			m_Background.color = myBGColor;
			foreach(UISprite spr in m_Line)
			{
				spr.color = myLineColor;
			}
			break;
		}
	}
}

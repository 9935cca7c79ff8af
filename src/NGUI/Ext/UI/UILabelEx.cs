/*
 * Extends UILabel in two ways. OnFill shrinks the label's scale to fit m_LimitArea. When
 * m_Localized is set, OnEnable replaces the text with the localized string once per language
 * change, using the label's first text as the key.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Label Ex")]
public class UILabelEx : UILabel
{
	#region 语言转换

	/// <summary>
	/// 在语言转换时保存此处的变化.
	/// </summary>
	[SerializeField]bool m_Localized = false;
	
	/// <summary>
	/// 可本地化时的ID.
	/// </summary>
	string mLocalizationId;
	
	/// <summary>
	/// 最近使用的语言类型.
	/// </summary>
	string mLanguage;
	#endregion
	
	[SerializeField]bool m_CheckLimitArea;	
	[SerializeField]Vector2 m_LimitArea = Vector2.zero;

	[SerializeField]float m_DefaultSize;
	
	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		base.OnFill(verts,uvs,cols);
		
		if(m_CheckLimitArea)
		{
			Vector2 sc = (Vector2)cachedTransform.localScale;
			Vector2 orgSize = Vector2.Scale(relativeSize, sc);
			// minR is the smaller of the limit-to-size ratios, and an axis with limit 0 is
			// unbounded. For example, limit x 200 over a scaled width of 400 gives 0.5, which
			// halves both scale axes before they are capped at m_DefaultSize.
			float minR = 1f;
			if(m_LimitArea.x != 0f)
				minR = m_LimitArea.x/orgSize.x;
			if(m_LimitArea.y != 0f)
				minR = Mathf.Min(m_LimitArea.y/orgSize.y, minR);
			
			if(minR != 1f){
				float v = Mathf.Clamp(sc.x*minR,0f,m_DefaultSize);
				float v2 = Mathf.Clamp(sc.y*minR,0f,m_DefaultSize);
				cachedTransform.localScale = new Vector3(v, v2,1f);
			}
		}
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		if(m_Localized && Application.isPlaying)
		{
			string curL = COCLocalization.L.Language;
			
			if(mLanguage != curL)
			{
				// The first localization keeps the inspector text as the key, so later languages
				// look up the same id.
				if(mLocalizationId == null)
					mLocalizationId = text;
				Localize();
				mLanguage = curL;
			}
		}
	}
	protected override void Awake()
	{
		base.Awake ();
		// Toggling the object's active state makes OnEnable run again after Awake.
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}
	
	void Localize()
	{
		UILabel lbl = GetComponent<UILabel>();
		
		if(lbl != null)
		{
			string val = COCLocalization.L.GetString(mLocalizationId);
			if(val != null){
				lbl.text = val;
			}
		}
	}
	
	public void UpdateLanguage()
	{
		if(m_Localized){
			Localize();
		}
		else{
			// Labels that are not localized let other components on the object refresh through
			// OnUpdateLanguage.
			gameObject.SendMessage("OnUpdateLanguage",this,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public string localizationId
	{
		get{ return mLocalizationId;}
		set
		{
			mLocalizationId = value; 
			Localize();
		}
	}
}

using System.Linq;
using UnityEngine;

public class LevelupAnimation : MonoBehaviour
{
	public Transform m_IconRoot;

	public UISprite m_LevelIconBig;
	public UISprite m_Background_1;
	public UISprite m_Background_2;
	public UILabel m_LevelText;
	public UILabel m_LevelPrefix;

	public float m_MoveDuration;
	public float m_ShineDuration;
	public float m_ShineOffset;
	public float m_FadeDuration;
	public float m_FadeOffset;

	public AnimationCurve m_MoveCurve = new AnimationCurve(new Keyframe[]{new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f)});
	public AnimationCurve m_ShineCurve = new AnimationCurve(new Keyframe[] {new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f) });
	public AnimationCurve m_FadeCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 0.0f) });
	private bool mInit;
	private float mTime;
	private float mTotalTime;

	public void Play(int level)
	{
		if (!mInit)
		{
			mInit = true;
		}
		
		this.gameObject.SetActive(true);

		this.m_IconRoot.localPosition = new Vector3(0, 0, 0);
		this.m_Background_1.alpha = 0f;
		this.m_Background_2.alpha = 0f;
		this.m_LevelIconBig.brightness = 0f;
		this.m_LevelText.text = level.ToString();
		
		mTime = 0f;
		mTotalTime = Mathf.Max(m_MoveDuration, m_ShineDuration + m_ShineOffset, m_FadeDuration + m_FadeOffset);
        SDKProxy.ExtraData("levelUp");
	}

	void Update()
	{
		float time = mTime + Time.deltaTime;

        if (mTime <= m_MoveDuration)
        {
            float t = Mathf.Clamp01(time / m_MoveDuration);
            float y = m_MoveCurve.Evaluate(t);

            float scaleY = Mathf.Sin(t * 628.3185f + 1.5708f);

            m_IconRoot.localScale = new Vector3(scaleY, 1.0f, 1.0f);
            m_IconRoot.localPosition = new Vector3(0, y, 0);
        }

        if (time >= m_ShineOffset && time <= m_ShineOffset + m_ShineDuration)
        {
            float brightness = m_ShineCurve.Evaluate(Mathf.Clamp01((time - m_ShineOffset) / m_ShineDuration));
            m_Background_1.alpha = brightness;
            m_Background_2.alpha = brightness;
            m_LevelIconBig.brightness = brightness;
        }

		if (time >= m_FadeOffset && time <= m_FadeOffset + m_FadeDuration)
		{
			float alpha = m_FadeCurve.Evaluate(Mathf.Clamp01((time - m_FadeOffset) / m_FadeDuration));
            m_LevelIconBig.alpha = alpha;
            m_LevelText.alpha = alpha;
            m_LevelPrefix.alpha = alpha;
		}

		mTime = time;
		if (mTotalTime <= time)
		{
			this.gameObject.SetActive(false);
		}
	}
}

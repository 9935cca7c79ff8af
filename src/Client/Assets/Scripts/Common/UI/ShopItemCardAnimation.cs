/*
 * Flips a shop card by scaling its y axis. Update drives localScale.y toward -1 (info side) or 1
 * (content side) and swaps which root is active when the sign crosses zero. It switches itself off
 * on arrival, so it runs only after PlayAnimation.
 */
using UnityEngine;


public class ShopItemCardAnimation : MonoBehaviour
{
	public GameObject m_ItemContentRoot;
	public GameObject m_ItemIntroRoot;
	public Transform m_RootTransform;
	public float m_AnimationDelta;

	float mTarget;

	void Awake()
	{
		m_RootTransform.localScale = Vector3.one;
		m_ItemContentRoot.SetActive(true);
		m_ItemIntroRoot.SetActive(false);
		enabled = false;
	}

	void Update()
	{
		var scale = m_RootTransform.localScale;
		
		var y = Mathf.MoveTowards(scale.y, mTarget, Time.deltaTime * m_AnimationDelta);
		if (y * scale.y < 0.0f)
		{
			m_ItemContentRoot.SetActive(y > 0);
			m_ItemIntroRoot.SetActive(y < 0);
		}
		scale.y = y;
		m_RootTransform.localScale = scale;
		
		if (y == mTarget)
		{
			enabled = false;
		}
	}

	public void PlayAnimation(bool isShowInfo)
	{
		enabled = true;
		mTarget = isShowInfo ? -1.0f : 1.0f;
	}

	public void Reset()
	{
		m_RootTransform.localScale = Vector3.one;
		m_ItemContentRoot.SetActive(true);
		m_ItemIntroRoot.SetActive(false);
	}
}

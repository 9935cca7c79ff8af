/*
 * Renders this camera into a screen-sized render texture and shows that texture full-screen
 * through a GUITexture, so the whole view can fade through Alpha. OnDestroy detaches the texture
 * from both users before releasing it.
 */
using UnityEngine;

public class NGUICameraAlphaBlend : MonoBehaviour
{
	public GUITexture m_GUITexture;

	Camera mCamera;
	RenderTexture mRenderTexture;

	/// <summary>
	/// The input is halved on the way in, so Alpha 1 sets a color alpha of 0.5 and Alpha 0 hides
	/// the overlay.
	/// </summary>
	public float Alpha { set { m_GUITexture.color = new Color(0.5f, 0.5f, 0.5f, value*0.5f); } }

	void Start()
	{
		// The size is taken once, so a later resolution change is not followed.
		if (mRenderTexture == null)
		{
			mRenderTexture = new RenderTexture(Screen.width, Screen.height, 24);
			mRenderTexture.isPowerOfTwo = false;
			mRenderTexture.Create();
		}

		mCamera = GetComponent<Camera>();
		mCamera.enabled = true;
		mCamera.targetTexture = mRenderTexture;
		m_GUITexture.enabled = true;
		m_GUITexture.texture = mRenderTexture;
		m_GUITexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
	}

	void OnDestroy()
	{
		if (mCamera != null)
			mCamera.targetTexture = null;
		if (m_GUITexture != null)
			m_GUITexture.texture = null;
		if (mRenderTexture != null)
			mRenderTexture.Release();
		mRenderTexture = null;
	}
}

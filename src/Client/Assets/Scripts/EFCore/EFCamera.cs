using UnityEngine;

// 主摄像机：保存当前游戏模式与对应的场景管理器，切换模式时退出旧场景、进入新场景；
// 另负责镜头复位、震屏、地图上的点按拖动（NGUI事件）以及镜头是否在海面上
public class EFCamera : MonoBehaviour
{
	public delegate void PlaySeaMusicDelegate(bool play);

	public static EFCamera instance;

	// 朝向镜头的方向（面片特效用）
	public static Vector3 s_VectorBack = Vector3.back;

	// 各模式的场景管理器
	public XCBuildSceneManager buildSceneManager;
	public XCBattleSceneManager battleSceneManager;		// 打野、城市战斗
	public XCPVPSceneManager pvpSceneManager;			// 竞技场、城市战争
	public XCFriendSceneManager friendSceneManager;
	public XCReplaySceneManager replaySceneManager;
	public XCEditSceneManager editSceneManager;		// 阵型编辑

	public float shakeDuration = 0.3f;
	public float shakeAmplitude = 0.1f;

	public PlaySeaMusicDelegate playSeaMusic;

	XCSceneManager mActiveSceneManager;
	Camera mCamera;

	Vector3 mOriginPosition;
	Quaternion mOriginRotation;
	float mOriginSize;

	float mShakeTimer;
	Vector3 mShakeOffset;

	GameObject mPressed;
	Vector3 mHit;

	bool mOverSea;

	public XCSceneManager activeSceneManager
	{
		get { return mActiveSceneManager; }
	}

	public Camera camera
	{
		get
		{
			if (mCamera == null)
				mCamera = GetComponent<Camera>();
			return mCamera;
		}
	}

	void Awake()
	{
		instance = this;
		UICamera.genericEventHandler = gameObject;
		mOriginPosition = transform.position;
		mOriginRotation = transform.rotation;
		mOriginSize = camera != null ? camera.orthographicSize : 1f;
		s_VectorBack = -transform.forward;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	XCSceneManager GetSceneManager(GameMode mode)
	{
		switch (mode)
		{
		case GameMode.MODE_Battle:
		case GameMode.MODE_CITY_Battle:
			return battleSceneManager;
		case GameMode.MODE_PVP:
		case GameMode.MODE_WAR:
			return pvpSceneManager;
		case GameMode.MODE_Friend:
			return friendSceneManager;
		case GameMode.MODE_Replay:
			return replaySceneManager;
		case GameMode.MODE_FORMEDIT:
			return editSceneManager;
		default:
			return buildSceneManager;
		}
	}

	// 切换模式：退出当前场景，进入新模式的场景（同一模式也重新进入）；首次只选定场景管理器
	public void SetGameMode(GameMode mode)
	{
		XCSceneManager next = GetSceneManager(mode);
		if (mActiveSceneManager == null)
		{
			// 首个模式的场景由随后的数据加载创建（OnCreate/LateOnCreate）
			mActiveSceneManager = next;
			return;
		}

		mActiveSceneManager.Exit();
		mActiveSceneManager = next;

		if (mActiveSceneManager != null)
		{
			mActiveSceneManager.Enter();
		}
	}

	// 镜头回到初始位置与缩放
	public void Reset()
	{
		ResetTouches();
		mShakeTimer = 0f;
		mShakeOffset = Vector3.zero;
		transform.position = mOriginPosition;
		transform.rotation = mOriginRotation;
		if (camera != null)
			camera.orthographicSize = mOriginSize;
		s_VectorBack = -transform.forward;
	}

	public void ResetTouches()
	{
		mPressed = null;
	}

	public void Shake()
	{
		mShakeTimer = shakeDuration;
	}

	// 当前缩放相对初始缩放的比例（头顶 UI 按此缩放）
	public float GetOrthographicSizeRatio()
	{
		if (camera == null || mOriginSize <= 0f)
			return 1f;
		return mOriginSize / camera.orthographicSize;
	}

	// 镜头中心看向的地面格子
	public MapPos GetCenter()
	{
		return EFUtility.WorldPosToMapPos(GetGroundCenter(), ObjectType.OT_Building);
	}

	Vector3 GetGroundCenter()
	{
		Vector3 pos = transform.position - mShakeOffset;
		Vector3 dir = transform.forward;
		if (Mathf.Abs(dir.y) < 0.0001f)
			return new Vector3(pos.x, 0f, pos.z);
		return pos + dir * (-pos.y / dir.y);
	}

	void Update()
	{
		UpdateShake();
		UpdateSea();
		s_VectorBack = -transform.forward;
	}

	void UpdateShake()
	{
		transform.position -= mShakeOffset;
		mShakeOffset = Vector3.zero;
		if (mShakeTimer > 0f)
		{
			mShakeTimer -= Time.deltaTime;
			float a = shakeAmplitude * Mathf.Clamp01(mShakeTimer / Mathf.Max(shakeDuration, 0.0001f));
			mShakeOffset = new Vector3(Random.Range(-a, a), 0f, Random.Range(-a, a));
			transform.position += mShakeOffset;
		}
	}

	// NGUI的事件（本对象是UICamera.genericEventHandler）：按在地图对象或地面上的交给当前场景管理器，拖不动对象时平移镜头
	void OnPress(bool pressed)
	{
		if (mActiveSceneManager == null)
			return;
		if (!pressed)
		{
			if (mPressed != null)
				mActiveSceneManager.OnRelease();
			mPressed = null;
			return;
		}
		GameObject go = UICamera.currentTouch.current;
		EFObject obj = NGUITools.FindInParents<EFObject>(go);
		if (obj == null && go.layer != LayerMask.NameToLayer("Ground"))
			return;
		mPressed = obj != null ? obj.gameObject : go;
		mHit = UICamera.lastHit.point;
		mActiveSceneManager.UpdateButtonDownPos(mHit);
		mActiveSceneManager.OnPress(mPressed, mHit);
	}

	void OnDrag(Vector2 delta)
	{
		if (mPressed == null || camera == null)
			return;
		Vector3 from = mHit;
		Vector3 p = camera.ScreenToWorldPoint(camera.WorldToScreenPoint(mHit) + new Vector3(delta.x, delta.y, 0f));
		Vector3 f = transform.forward;
		mHit = Mathf.Abs(f.y) > 0.0001f ? p - f * (p.y / f.y) : p;
		if (!mActiveSceneManager.OnDrag(mPressed, mHit))
		{
			transform.position -= mHit - from;
			mHit = from;
			SendMessage("ConstrainToBounds", SendMessageOptions.DontRequireReceiver);
		}
	}

	// 镜头中心离开地图时播放海浪声
	void UpdateSea()
	{
		MapPos center = GetCenter();
		bool overSea = !XCMapManager.CheckMapBorder(center.x, center.y);
		if (overSea != mOverSea)
		{
			mOverSea = overSea;
			if (playSeaMusic != null)
				playSeaMusic(overSea);
		}
	}
}

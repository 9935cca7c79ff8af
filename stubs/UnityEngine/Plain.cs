// Plain stand-ins for what needs a screen, a GPU, audio, physics or a device in Unity: rendering, materials,
// cameras, animation and particle playback, audio, colliders and navigation. They hold their state and do nothing more.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe this[int index]
		{
			get { return keys[index]; }
		}

		public int length
		{
			get { return keys.Length; }
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time <= b.time)
				{
					float dt = b.time - a.time;
					float t = (time - a.time) / dt;
					float t2 = t * t, t3 = t2 * t;
					return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
						+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct LayerMask
	{
		static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Obstacles", "UI", "GlobalMessage", "Pop", "Chat", "ObjectUI", "CloudUI" };
		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int mask)
		{
			LayerMask m;
			m.m_Mask = mask;
			return m;
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = sNames.Length - 1; i >= 0; i--)
			{
				if (sNames[i] == layerName)
					return i;
			}
			return -1;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
		}

		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Default = 7
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
		{
			return new RenderTexture(width, height, depth, format, readWrite);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width;
			this.height = height;
		}

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public bool isPowerOfTwo { get; set; }

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

		Material() : this((Shader)null)
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			m_Props = new Dictionary<string, object>(source.m_Props);
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }

		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { object v; return m_Props.TryGetValue(name, out v) ? (Color)v : Color.white; }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { object v; return m_Props.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { object v; return m_Props.TryGetValue(name, out v) ? (Texture)v : null; }
		public bool HasProperty(string name) { return true; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }
		public Vector2[] uv { get; set; }
		public Color[] colors { get; set; }

		public void Clear()
		{
			vertices = null;
			triangles = null;
			uv = null;
			colors = null;
		}

		public void RecalculateBounds()
		{
		}
	}

	public class Renderer : Component
	{
		Material m_Material;

		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public Material sharedMaterial { get; set; }
		[field: SerializeField] public Material[] sharedMaterials { get; set; } = new Material[0];
		[field: SerializeField] public int sortingOrder { get; set; }
		[field: SerializeField] public bool castShadows { get; set; }
		[field: SerializeField] public bool receiveShadows { get; set; }

		public Material material
		{
			get
			{
				if (m_Material == null && sharedMaterial != null)
					m_Material = new Material(sharedMaterial);
				return m_Material;
			}
			set { m_Material = value; sharedMaterial = value; }
		}

		public Material[] materials
		{
			get { return sharedMaterials; }
			set { sharedMaterials = value; }
		}

		public bool isVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		Bounds? m_Bounds;

		/// <summary>World bounds; without a mesh to measure, a point at the object's position unless set.</summary>
		public Bounds bounds
		{
			get { return m_Bounds ?? new Bounds(transform.position, Vector3.zero); }
			set { m_Bounds = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		[field: SerializeField] public int positionCount { get; set; }

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
		}

		public void SetWidth(float start, float end)
		{
		}

		public void SetColors(Color start, Color end)
		{
		}
	}

	public class MeshFilter : Component
	{
		[field: SerializeField] public Mesh mesh { get; set; }
		[field: SerializeField] public Mesh sharedMesh { get; set; }
	}

	public class GUITexture : Behaviour
	{
		[field: SerializeField] public Texture texture { get; set; }
		[field: SerializeField] public Color color { get; set; }
		[field: SerializeField] public Rect pixelInset { get; set; }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType<Camera>(); }
		}

		[field: SerializeField] public float depth { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public Color backgroundColor { get; set; }
		[field: SerializeField] public RenderTexture targetTexture { get; set; }
		[field: SerializeField] public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		public void Render()
		{
		}

		// Takes the other camera's settings, transform and layer.
		public void CopyFrom(Camera other)
		{
			depth = other.depth;
			orthographicSize = other.orthographicSize;
			orthographic = other.orthographic;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			cullingMask = other.cullingMask;
			backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture;
			rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = transform.InverseTransformPoint(position);
			float unit = Screen.height / (2f * orthographicSize);
			return new Vector3(Screen.width / 2f + v.x * unit, Screen.height / 2f + v.y * unit, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = Screen.height / (2f * orthographicSize);
			return transform.TransformPoint(new Vector3((position.x - Screen.width / 2f) / unit, (position.y - Screen.height / 2f) / unit, position.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(position), transform.forward);
		}
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public float normalizedTime;
		public bool enabled;
		public float weight;
		public WrapMode wrapMode;

		public float length
		{
			get { return clip == null ? 0f : clip.length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationState m_Playing;

		[field: SerializeField] public AnimationClip clip { get; set; }
		[field: SerializeField] public bool playAutomatically { get; set; } = true;
		[field: SerializeField] public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = m_States.Find(x => x.name == name);
				if (s == null)
				{
					s = new AnimationState { name = name };
					m_States.Add(s);
				}
				return s;
			}
		}

		public bool isPlaying
		{
			get { return m_Playing != null; }
		}

		public bool Play()
		{
			return Play(clip == null ? "" : clip.name);
		}

		public bool Play(string animation)
		{
			m_Playing = this[animation];
			m_Playing.enabled = true;
			m_Playing.time = 0f;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public bool IsPlaying(string name)
		{
			return m_Playing != null && m_Playing.name == name;
		}

		public void Stop()
		{
			m_Playing = null;
		}

		public void Stop(string name)
		{
			if (IsPlaying(name))
				m_Playing = null;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States)
				s.time = 0f;
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.GetEnumerator();
		}
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();

		[field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		[field: SerializeField] public float speed { get; set; } = 1f;

		public void Play(string stateName)
		{
			m_Params["state"] = stateName;
		}

		public void SetTrigger(string name) { m_Params[name] = true; }
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
	}

	public class ParticleSystem : Component
	{
		bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public float duration { get; set; }
		[field: SerializeField] public float startSize { get; set; }
		[field: SerializeField] public Color startColor { get; set; }
		[field: SerializeField] public float playbackSpeed { get; set; } = 1f;

		public void Play() { m_Playing = true; }
		public void Play(bool withChildren) { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public void Stop(bool withChildren) { m_Playing = false; }
		public void Clear() { }
		public void Simulate(float t) { }
		public void Emit(int count) { }
	}

	public class ParticleEmitter : Component
	{
		[field: SerializeField] public bool emit { get; set; }
		public int particleCount { get { return 0; } }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}

		public bool SetData(float[] data, int offsetSamples) { return true; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public float pitch { get; set; } = 1f;
		public float time { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = clip != null; }
		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		MedQualityObstacleAvoidance = 2,
		GoodQualityObstacleAvoidance = 3,
		HighQualityObstacleAvoidance = 4
	}

	public class NavMeshAgent : Behaviour
	{
		[field: SerializeField] public float speed { get; set; }
		[field: SerializeField] public float radius { get; set; }
		[field: SerializeField] public float stoppingDistance { get; set; }
		[field: SerializeField] public ObstacleAvoidanceType obstacleAvoidanceType { get; set; }
		[field: SerializeField] public int avoidancePriority { get; set; }
		public Vector3 destination { get; set; }
		[field: SerializeField] public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			return true;
		}

		public void Stop()
		{
			isStopped = true;
		}

		public void Resume()
		{
			isStopped = false;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		A = 97,
		B = 98
	}

	// the host's press and release: one touch (the left mouse button), down from the next frame until the frame after its release
	public static class Input
	{
		static int sDown = -1, sUp = -1;

		public static void Press(bool down)
		{
			if (down)
				sDown = PlayerLoop.FrameCount + 1;
			if (down || sUp == int.MaxValue)
				sUp = down ? int.MaxValue : PlayerLoop.FrameCount + 1;
		}

		static bool Held { get { return sDown <= PlayerLoop.FrameCount && PlayerLoop.FrameCount <= sUp; } }

		public static int touchCount { get { return Held ? 1 : 0; } }
		public static bool anyKey { get { return Held; } }
		public static bool anyKeyDown { get { return sDown == PlayerLoop.FrameCount; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return button == 0 && Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sDown == PlayerLoop.FrameCount; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && sUp == PlayerLoop.FrameCount; }
	}
}

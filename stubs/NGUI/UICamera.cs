// Stand-in for NGUI 2.x event delivery (UICamera) and interaction scripts: UIEventListener, UIButtonMessage, UIButton,
// UICheckbox, UISlider, UIInput, UIPopupList and UIDragObject. Events reach objects as NGUI sends them: by
// UICamera.Notify(go, "OnClick"/"OnPress"/"OnDrag"/"OnSelect"/"OnInput"/"OnSubmit"/"OnHover"..., argument), a SendMessage.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public bool dragStarted;
	}

	static readonly List<UICamera> mList = new List<UICamera>();
	static GameObject mSel;

	/// <summary>The touch whose event is being delivered.</summary>
	public static MouseOrTouch currentTouch;

	/// <summary>Where the last event's ray hit its object.</summary>
	public static RaycastHit lastHit;

	/// <summary>Receives a copy of every event, whether or not its object handled it.</summary>
	public static GameObject genericEventHandler;

	/// <summary>The object that has the input focus; changing it sends OnSelect(false) and OnSelect(true).</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value)
				return;
			GameObject old = mSel;
			mSel = value;
			if (old != null)
				Notify(old, "OnSelect", false);
			if (mSel != null)
				Notify(mSel, "OnSelect", true);
		}
	}

	/// <summary>
	/// Delivers an NGUI event to the object the way UICamera does: a SendMessage of funcName with the argument
	/// (OnClick/OnDoubleClick/OnSubmit: null; OnPress/OnHover/OnSelect: bool; OnDrag: Vector2 delta; OnDrop: GameObject;
	/// OnInput: string; OnScroll: float). Outside a touch it sets currentTouch and lastHit for the duration of the call.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (!NGUITools.GetActive(go))
			return;
		bool own = currentTouch == null;
		if (own)
		{
			currentTouch = new MouseOrTouch();
			currentTouch.current = go;
			currentTouch.pressed = go;
			lastHit.point = go.transform.position;
			lastHit.collider = go.GetComponent<Collider>();
		}
		if (funcName == "OnDrag" && obj is Vector2)
		{
			currentTouch.delta = (Vector2)obj;
			currentTouch.totalDelta += currentTouch.delta;
			currentTouch.dragStarted = true;
		}
		try
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			if (genericEventHandler != null && genericEventHandler != go)
				genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			if (own)
				currentTouch = null;
		}
	}

	void Awake()
	{
		mList.Add(this);
		SortCamera();
	}

	void OnDestroy()
	{
		mList.Remove(this);
	}

	/// <summary>Orders the UI cameras by depth, highest first, as they get the events.</summary>
	public void SortCamera()
	{
		mList.RemoveAll(c => c == null);
		mList.Sort((a, b) => Depth(b).CompareTo(Depth(a)));
	}

	static float Depth(UICamera c)
	{
		Camera cam = c.GetComponent<Camera>();
		return cam != null ? cam.depth : 0f;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void StringDelegate(GameObject go, string text);
	public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);

	public VoidDelegate onSubmit;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;
	public StringDelegate onInput;

	void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
	void OnInput(string text) { if (onInput != null) onInput(gameObject, text); }
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
			Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		if (target == null)
			target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	Color mColor;
	bool mInitDone = false;

	/// <summary>Whether the button takes touches: its collider is on.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col == null || col.enabled == value)
				return;
			col.enabled = value;
			if (!mInitDone)
				Init();
			Tint(value ? mColor : disabledColor);
		}
	}

	void Init()
	{
		mInitDone = true;
		if (tweenTarget == null)
			tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponentInChildren<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	void Tint(Color c)
	{
		TweenColor.Begin(tweenTarget, duration, c);
	}

	void OnHover(bool isOver)
	{
		if (!mInitDone)
			Init();
		if (enabled && isEnabled)
			Tint(isOver ? hover : mColor);
	}

	void OnPress(bool isPressed)
	{
		if (!mInitDone)
			Init();
		if (enabled && isEnabled)
			Tint(isPressed ? pressed : mColor);
	}
}

public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set
		{
			if (radioButtonRoot == null || value || optionCanBeNone || !mStarted)
				Set(value);
		}
	}

	void Start()
	{
		mChecked = startsChecked;
		mStarted = true;
		if (checkSprite != null)
			checkSprite.alpha = mChecked ? 1f : 0f;
	}

	void OnClick()
	{
		if (enabled)
			isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null)
				checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state)
			return;
		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
			{
				if (cb != this && cb.radioButtonRoot == radioButtonRoot)
					cb.Set(false);
			}
		}
		mChecked = state;
		if (checkSprite != null)
			checkSprite.alpha = mChecked ? 1f : 0f;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public Transform foreground;
	public Direction direction = Direction.Horizontal;
	public int numberOfSteps = 0;
	[SerializeField] float rawValue = 1f;
	[SerializeField] Vector2 mSize = Vector2.zero;

	/// <summary>Full size of the foreground (its scale at value 1).</summary>
	public Vector2 fullSize
	{
		get
		{
			if (mSize == Vector2.zero && foreground != null)
				mSize = foreground.localScale;
			return mSize;
		}
		set { mSize = value; }
	}

	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1)
				val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, false); }
	}

	void Start()
	{
		Set(rawValue, true);
	}

	/// <summary>Sets the value and sizes the foreground: a filled sprite fills, anything else is scaled.</summary>
	void Set(float input, bool force)
	{
		float val = Mathf.Clamp01(input);
		if (val < 0.001f)
			val = 0f;
		float prev = sliderValue;
		rawValue = val;
		float next = sliderValue;
		if (!force && prev == next || foreground == null)
			return;
		UIWidget widget = foreground.GetComponent<UIWidget>();
		UIFilledSprite filled = widget as UIFilledSprite;
		if (filled != null)
		{
			filled.fillAmount = next;
			return;
		}
		Vector3 scale = fullSize;
		scale.z = foreground.localScale.z;
		if (direction == Direction.Horizontal)
			scale.x *= next;
		else
			scale.y *= next;
		foreground.localScale = scale;
		if (widget != null)
			widget.enabled = next > 0.001f;
	}
}

public class UIInput : MonoBehaviour
{
	public delegate char Validator(string currentText, char nextChar);

	public UILabel label;
	public int maxChars = 0;
	public Color activeColor = Color.white;
	public Validator validator;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = "";
	string mDefaultText;
	Color mDefaultColor = Color.white;
	bool mDoInit = true;

	void Init()
	{
		mDoInit = false;
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (label != null)
		{
			mDefaultText = label.text;
			mDefaultColor = label.color;
		}
	}

	public string text
	{
		get
		{
			if (mDoInit)
				Init();
			return mText;
		}
		set
		{
			if (mDoInit)
				Init();
			mText = value ?? "";
			UpdateLabel();
		}
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (!value && UICamera.selectedObject == gameObject)
				UICamera.selectedObject = null;
			else if (value)
				UICamera.selectedObject = gameObject;
		}
	}

	void UpdateLabel()
	{
		if (label == null)
			return;
		bool typed = selected || !string.IsNullOrEmpty(mText);
		label.text = typed ? mText : mDefaultText;
		label.color = typed ? activeColor : mDefaultColor;
	}

	void OnSelect(bool isSelected)
	{
		if (mDoInit)
			Init();
		UpdateLabel();
	}

	/// <summary>Typed characters: backspace deletes, return submits, others pass the validator and the length limit.</summary>
	void OnInput(string input)
	{
		if (mDoInit)
			Init();
		if (!selected || !enabled)
			return;
		foreach (char ch in input)
		{
			char c = ch;
			if (c == '\b')
			{
				if (mText.Length > 0)
					mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\r' || c == '\n')
			{
				GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
				receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
				selected = false;
				return;
			}
			else if (c >= ' ')
			{
				if (validator != null)
					c = validator(mText, c);
				if (c == 0 || (maxChars > 0 && mText.Length >= maxChars))
					continue;
				mText += c;
			}
		}
		UpdateLabel();
	}
}

public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;

	[SerializeField] string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;
			mSelectedItem = value;
			if (textLabel != null)
				textLabel.text = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			if (onSelectionChange != null)
				onSelectionChange(mSelectedItem);
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem))
		{
			if (items.Count > 0)
				selection = items[0];
		}
		else
		{
			string s = mSelectedItem;
			mSelectedItem = null;
			selection = s;
		}
	}
}

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 scale = Vector3.one;
	public bool restrictWithinPanel = false;

	void OnPress(bool pressed)
	{
		if (!enabled || target == null)
			return;
		if (pressed)
		{
			SpringPosition sp = target.GetComponent<SpringPosition>();
			if (sp != null)
				sp.enabled = false;
		}
		else if (restrictWithinPanel)
		{
			UIPanel panel = NGUITools.FindInParents<UIPanel>(target.gameObject);
			if (panel != null)
				panel.ConstrainTargetToBounds(target, false);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && target != null)
			target.localPosition += Vector3.Scale(delta, scale);
	}
}

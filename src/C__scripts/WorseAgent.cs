/*
 * Builds an assembly at run time from byte arrays held in a TextAsset and several
 * WorseContainingBox assets. It then uses reflection to create one instance of a type from that
 * assembly, write its configuration fields and bind its private methods to delegates. The static
 * methods of the class forward to those delegates through the singleton _inst, so Init must have
 * finished before any of them is called; IsMemoryEnable reports whether it has. The class also
 * keeps a registry of message listeners, one top listener plus a dictionary of others, that
 * MessageReceive calls in turn. A heartbeat timer is driven by Heartbeat and OnHeartBeatReturn
 * through the sign of _hbl.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

[ValvaTix.AutoRecycle]
public class WorseAgent : LocalData<WorseAgent> {
	#region fields
	[System.NonSerialized]
	private static bool sInit = false;
	/// <summary>
	/// Member names looked up by reflection in Init. Each must match a member of the loaded types
	/// exactly, or the lookup returns null and Init fails with an exception at the following
	/// SetValue or CreateDelegate.
	/// </summary>
	public string m_FnManager;
	public string m_FnTimeout;
	public string m_FnCompressLevel;
	public string m_FnTargetServer;
	public string m_FnUserLongId;
	public string m_FnTimestamp;
	
	/// <summary>
	/// Type name passed to Assembly.CreateInstance; the resulting object becomes mObjManager, and
	/// its type supplies every instance member bound in Init.
	/// </summary>
	public string m_AsmnManager;
	public string m_FnUpdate;
	public string m_FnSendAll;
	public string m_FnPushMessage;
	public string m_FnSendMessage;
	public string m_FnClearAll;
	public string m_FnResetSeq;
	
	/// <summary>
	/// Name of the type in the loaded assembly whose static methods back the memory and decode
	/// wrappers.
	/// </summary>
	public string m_TypnMem;
	public string m_FnMemSetInt;
	public string m_FnMemGetInt;
	public string m_FnMemClrInt;
	public string m_FnMemIS;
	public string m_FnMemID;
	public string m_FnMemFS;
	public string m_FnMemFD;
	public string m_FnMemAG;
	
	/// <summary>
	/// Init joins m_BinData with the header, body and footer of m_Samele entries 4, 1 and 9, so
	/// m_Samele needs at least ten entries.
	/// </summary>
	public TextAsset m_BinData;
	public WorseContainingBox[] m_Samele;
	public WWWApiConstant m_ApiConstant;
	
	/// <summary>
	/// Kept so that Register can write into mObjManager after Init.
	/// </summary>
	FieldInfo mFiUserLongId;
	FieldInfo mFiTimestamp;
	object mObjManager;
	
	/// <summary>
	/// Bound in Init to private instance methods of mObjManager; they stay null until Init
	/// completes.
	/// </summary>
	Action _aUpdate;
	Action _aSendAll;
	Action<WWWObject> _aPushMessage;
	Action<WWWObject> _aSendMessage;
	Action<bool> _aClearAll;
	Action _aResetSeq;
	
	/// <summary>
	/// Bound to static methods of the m_TypnMem type; several share one method name and are told
	/// apart by parameter list in Init.
	/// </summary>
	Action<string, int> _aSetInt;
	Func<string, int> _aGetInt;
	Action<string> _aClrInt;
	Func<int, int> _aIniIS;
	deEnc<int> _aEncIS;
	Func<int, int, int, int> _aDecIS;
	deEnc<int> _aEncID;
	Func<int, int, int, int> _aDecID;
	Func<int, int, int> _aIniFS;
	deEnc<float> _aEncFS;
	Func<int, int, int, float> _aDecFS;
	
	deEnc<float> _aEncFD;
	Func<int, int, int, float> _aDecFD;
	Action<Hashtable> _aMemAG;
	
	/// <summary>
	/// Bound by fixed method names rather than configurable ones.
	/// </summary>
	Func<string, int, ArrayList> _bdecode;
	Func<string, int, byte[], IDisposable> _getrwr;
	#endregion
	
	/// <summary>
	/// Adds or removes Heartbeat on the shared Update event; it reads _inst, so the instance must
	/// already exist.
	/// </summary>
	public static void RegisterHeartBeat(bool register) {
		GlobalMonoBehaviour.EventType type = GlobalMonoBehaviour.EventType.Update;
		Action method = _inst.Heartbeat;
		if(register)
			GlobalMonoBehaviour.RegisterEvent(type, method);
		else
			GlobalMonoBehaviour.UnregisterEvent(type, method);
	}
	
	#region Private Methods
	/// <summary>
	/// Does all setup in one pass: joins the bytes, loads the assembly, creates the manager, sets
	/// its fields and binds every delegate. Only then does it set sInit and hook Update.
	/// </summary>
	protected override void Init() {
		BindingFlags flagsSPri = BindingFlags.Static | BindingFlags.NonPublic;
		BindingFlags flagsIPri = BindingFlags.Instance | BindingFlags.NonPublic;
		// Parameter lists that pick one overload among same-named methods: c3 is (int), c4
		// (int,int), c5 (int,int,int), c6 (int,int,ref int) and c7 (int,float,ref int). The last
		// two match the out parameter of deEnc.
		var c1 = typeof(int);
		var c2 = c1.MakeByRefType();
		var cf = typeof(float);
		var c3 = new Type[]{c1};
		var c4 = new Type[]{c1, c1};
		var c5 = new Type[]{c1, c1, c1};
		var c6 = new Type[]{c1, c1, c2};
		var c7 = new Type[]{c1, cf, c2};
		
		int atemp = 0;
		// The pieces are copied back to back in exactly this order, so reordering them changes the
		// loaded bytes.
		byte[][] bs = {
			m_Samele[4].m_Header, m_Samele[4].m_Body, m_Samele[4].m_Footer,
			m_BinData.bytes,
			m_Samele[1].m_Header, m_Samele[1].m_Body, m_Samele[1].m_Footer,
			m_Samele[9].m_Header, m_Samele[9].m_Body, m_Samele[9].m_Footer
			};
		byte[] dest = new byte[bs[3].Length * 4 + bs[9].Length];
		// atemp is the write offset into dest, advanced by each piece's length.
		foreach(var bx in bs) {
			Array.Copy(bx, 0, dest, atemp, bx.Length);
			atemp += bx.Length;
		}
		bs = null;
		
		// Throws if the joined bytes are not a valid assembly image.
		Assembly asm = Assembly.Load(dest);
		
		object manager = asm.CreateInstance(m_AsmnManager);
		mObjManager = manager;
		Type asmof = manager.GetType();
		
		Type memof = asm.GetType(m_TypnMem);
		
		var c_a = typeof(Action);
		var c_aw = typeof(Action<WWWObject>);
		var c_if1 = typeof(Func<int, int>);
		var c_iif3 = typeof(deEnc<int>);
		var c_iif2a = typeof(Func<int, int, int, int>);
		var c_fif2 = typeof(Func<int, int, int>);
		var c_fif3e = typeof(deEnc<float>);
		var c_fif2a = typeof(Func<int, int, int, float>);
		// Static private fields take null as the SetValue target; instance private fields take
		// manager.
		FieldInfo fiManager = asmof.GetField(m_FnManager, flagsSPri);
		FieldInfo fiTimeout = asmof.GetField(m_FnTimeout, flagsIPri);
		FieldInfo fiTarget = asmof.GetField(m_FnTargetServer, flagsIPri);
		
		mFiUserLongId = asmof.GetField(m_FnUserLongId, flagsIPri);
		mFiTimestamp = asmof.GetField(m_FnTimestamp, flagsIPri);
		FieldInfo fiCompressLevel = asmof.GetField(m_FnCompressLevel, flagsIPri);
		
		FieldInfo fiIsDebug = asmof.GetField("sIsDebug", flagsSPri);
		FieldInfo fiDetectNetwork = asmof.GetField("sDetectNetwork", flagsSPri);
		// Publishes the instance in the manager type's own static field, then sets its timeout
		// from ServerConfig, a compression level of 9 and the target URL.
		fiManager.SetValue(null, manager);
		fiTimeout.SetValue(manager, LocalData<ServerConfig>.Instance.mainTimeout);
		fiCompressLevel.SetValue(manager, 9);
		fiTarget.SetValue(manager, Config.MainUrl);
		fiDetectNetwork.SetValue(null, new deRetMethod<bool>(Utility.DetectNetwork));
		fiIsDebug.SetValue(null, false);
		
		// Instance methods are bound with manager as the delegate target. CreateDelegate throws if
		// a method's signature does not fit the delegate type.
		_aUpdate = (Action)GetMethod(manager, asmof, m_FnUpdate, flagsIPri, c_a);
		_aSendAll = (Action)GetMethod(manager, asmof, m_FnSendAll, flagsIPri, c_a);
		_aPushMessage = (Action<WWWObject>)GetMethod(manager, asmof, m_FnPushMessage, flagsIPri, c_aw);
		_aSendMessage = (Action<WWWObject>)GetMethod(manager, asmof, m_FnSendMessage, flagsIPri, c_aw);
		_aClearAll = (Action<bool>)GetMethod(manager, asmof, m_FnClearAll, flagsIPri, typeof(Action<bool>));
		_aResetSeq = (Action)GetMethod(manager, asmof, m_FnResetSeq, flagsIPri, c_a);

		_aSetInt = (Action<string, int>)GetMethod(null, memof, m_FnMemSetInt, flagsSPri, typeof(Action<string, int>));
		_aGetInt = (Func<string, int>)GetMethod(null, memof, m_FnMemGetInt, flagsSPri, typeof(Func<string, int>));
		_aClrInt = (Action<string>)GetMethod(null, memof, m_FnMemClrInt, flagsSPri, typeof(Action<string>));
		// The name m_FnMemIS resolves to three overloads by parameter list: (int) for init,
		// (int,int,ref int) for encode and (int,int,int) for decode. FS and FD are bound in the
		// same way.
		_aIniIS = (Func<int, int>)GetMethod(null, memof, m_FnMemIS, flagsSPri, c_if1, c3);
		_aEncIS = (deEnc<int>)GetMethod(null, memof, m_FnMemIS, flagsSPri, c_iif3, c6);
		_aDecIS = (Func<int, int, int, int>)GetMethod(null, memof, m_FnMemIS, flagsSPri, c_iif2a, c5);
		_aEncID = (deEnc<int>)GetMethod(null, memof, m_FnMemID, flagsSPri, c_iif3, c6);
		_aDecID = (Func<int, int, int, int>)GetMethod(null, memof, m_FnMemID, flagsSPri, c_iif2a, c5);
		_aIniFS = (Func<int, int, int>)GetMethod(null, memof, m_FnMemFS, flagsSPri, c_fif2, c4);
		_aEncFS = (deEnc<float>)GetMethod(null, memof, m_FnMemFS, flagsSPri, c_fif3e, c7);
		_aDecFS = (Func<int, int, int, float>)GetMethod(null, memof, m_FnMemFS, flagsSPri, c_fif2a, c5);

		_aEncFD = (deEnc<float>)GetMethod(null, memof, m_FnMemFD, flagsSPri, c_fif3e, c7);
		_aDecFD = (Func<int, int, int, float>)GetMethod(null, memof, m_FnMemFD, flagsSPri, c_fif2a, c5);
		_aMemAG = (Action<Hashtable>)GetMethod(null, memof, m_FnMemAG, flagsSPri, typeof(Action<Hashtable>));

		_bdecode = (Func<string, int, ArrayList>)GetMethod(null, memof, "bdecode", flagsSPri, typeof(Func<string, int, ArrayList>));
		_getrwr = (Func<string, int, byte[], IDisposable>)GetMethod(null, memof, "getrwr", flagsSPri, typeof(Func<string, int, byte[], IDisposable>));
		
		// Set last, so IsMemoryEnable turns true only after every binding has succeeded. An
		// exception earlier leaves it false and Update unregistered.
		sInit = true;
		GlobalMonoBehaviour.RegisterEvent(GlobalMonoBehaviour.EventType.Update, Update);
	}
	
	/// <summary>
	/// When paramTypes is null, Type.GetMethod(name, flags) throws AmbiguousMatchException if the
	/// name is overloaded, so overloaded names must pass a type list.
	/// </summary>
	static Delegate GetMethod(object who, Type whoType, string methodName, BindingFlags flags
		, Type methodType, Type[] paramTypes = null) {
		var mi = paramTypes == null
		? whoType.GetMethod(methodName, flags)
		: whoType.GetMethod(methodName, flags, null, paramTypes, null);
		return Delegate.CreateDelegate(methodType, who, mi);
	}
	
	public static bool IsMemoryEnable {
		get { return sInit; }
	}
	
	/// <summary>
	/// Runs every frame through GlobalMonoBehaviour. A TargetInvocationException is unwrapped to
	/// its innermost exception, so ResetWithException checks the message prefix of the original
	/// error.
	/// </summary>
	void Update() {
		try {
			_aUpdate.Invoke();
		}
		catch(TargetInvocationException ex) {
			ResetWithException(ex.GetBaseException());
		}
		catch(Exception ex) {
			ResetWithException(ex);
		}
	}
	
	/// <summary>
	/// Each of these static wrappers forwards to a delegate bound in Init through _inst.
	/// </summary>
	public static void FlushAllMessages() {
		_inst._aSendAll.Invoke();
	}
	
	/// <summary>
	/// The message is encoded before it is handed over; SendMessage and PushMessage differ only in
	/// which bound method receives it.
	/// </summary>
	public static void SendMessage(WWWMessage o) {
		o.encode();
		_inst._aSendMessage.Invoke(o);
	}
	
	public static void PushMessage(WWWMessage o) {
		o.encode();
		_inst._aPushMessage.Invoke(o);
	}
	
	public static void ClearAllMessages() {
		_inst._aClearAll.Invoke(true);
	}
	
	public static void ResetSequencedNumber() {
		_inst._aResetSeq.Invoke();
	}
	
	public static void LoginMethod(Hashtable ht) {
		_inst._aMemAG.Invoke(ht);
	}
	
	public static ArrayList DecBuilds(string data, int index) {
		return _inst._bdecode.Invoke(data, index);
	}
	
	public static IDisposable GetResultWR(string path, int mode, byte[] data) {
		return _inst._getrwr.Invoke(path, mode, data);
	}
	
	public static void SetMemoryInt(string k, int v) {
		_inst._aSetInt.Invoke(k, v);
	}
	
	public static int GetMemoryInt(string k) {
		return _inst._aGetInt.Invoke(k);
	}
	
	public static void ClearMemoryInt(string k) {
		_inst._aClrInt.Invoke(k);
	}
	
	/// <summary>
	/// Overloads map by signature: three ints call the decode delegate, an out int calls the encode
	/// delegate and the shortest form calls the init delegate. The Dynamic and Float variants
	/// follow the same scheme.
	/// </summary>
	public static int StaticProcessInt(int k, int v, int z) {
		return _inst._aDecIS.Invoke(k, v, z);
	}
	
	public static int StaticProcessInt(int k, int v, out int z) {
		return _inst._aEncIS.Invoke(k, v, out z);
	}
	
	public static int StaticProcessInt(int v) {
		return _inst._aIniIS.Invoke(v);
	}
	
	public static int DynamicProcessInt(int k, int v, int z) {
		return _inst._aDecID.Invoke(k, v, z);
	}
	
	public static int DynamicProcessInt(int k, int v, out int z) {
		return _inst._aEncID.Invoke(k, v, out z);
	}
	
	public static float StaticProcessFloat(int k, int v, int z) {
		return _inst._aDecFS.Invoke(k, v, z);
	}
	
	public static int StaticProcessFloat(int k, float v, out int z) {
		return _inst._aEncFS.Invoke(k, v, out z);
	}
	
	public static int StaticProcessFloat(int k, int v) {
		return _inst._aIniFS.Invoke(k, v);
	}
	
	public static float DynamicProcessFloat(int k, int v, int z) {
		return _inst._aDecFD.Invoke(k, v, z);
	}
	
	public static int DynamicProcessFloat(int k, float v, out int z) {
		return _inst._aEncFD.Invoke(k, v, out z);
	}

	#endregion
	
	/// <summary>
	/// Writes id and t into fields of the manager instance through the FieldInfo objects kept from
	/// Init.
	/// </summary>
	internal static void Register(int t, string id) {
		_inst.mFiUserLongId.SetValue(_inst.mObjManager, id);
		_inst.mFiTimestamp.SetValue(_inst.mObjManager, t);
	}

	#region Internal Methods
	/// <summary>
	/// Signature for the encode methods, needed because Func cannot express an out parameter.
	/// </summary>
	private delegate int deEnc<T>(int i, T j, out int k);
	#endregion

	#region Internal Members
	internal static WWWApiConstant ApiConstant {
		get { return _inst.m_ApiConstant; }
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Clears queued messages first, then picks a reset message from the exception text: one prefix
	/// for Error, another for Timeout, and otherwise code 12358 with the raw text. Logs the inner
	/// exception if there is one, and the exception itself if not.
	/// </summary>
	public static void ResetWithException(Exception ex) {
		string em = ex.Message;
		ClearAllMessages();
		if(em.StartsWith("Error")) {
			EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_HTTPNOHOST);
		} else if(em.StartsWith("Timeout")) {
			EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_TIMEOUT);
		} else {
			EFGlobal.instance.MessageNeedReset(12358, em);
		}
		Exception e = ex.InnerException;
		Debug.LogException(e == null ? ex : e);
	}
	
	#endregion
	
	#region Property
	/// <summary>
	/// Returns 0 to 255 from a shared System.Random seeded from the clock.
	/// </summary>
	public static byte RandomKey {
		get {
			return (byte)sRandomGenerator.Next(256);
		}
	}
	[NonSerialized]
	private static System.Random sRandomGenerator = new System.Random((int)DateTime.Now.Ticks);

	public static bool IsCreated {
		get
		{
			return _inst != null;
		}
	}
	
	#endregion
	
	#region WWW
	/// <summary>
	/// Each listener keeps a callback list without duplicates, and null arguments throw
	/// ArgumentNullException. Asking for the top slot while another listener holds it, or adding an
	/// ordinary callback for the current top listener, throws ArgumentException. Taking the top
	/// slot moves an ordinary listener's existing list there, so a listener is never held in both
	/// places.
	/// </summary>
	public static void AddListener(MonoBehaviour listener, Func<WWWObject, bool> method, bool top) {
		if(listener == null ||
		method == null) {
			throw new ArgumentNullException();
		}
		List<Func<WWWObject, bool>> methodList;
		if(top) {
			if(_inst.mTopListener == listener) {
				if(!_inst.mTopListenerMethods.Contains(method))
					_inst.mTopListenerMethods.Add(method);
			} else if(_inst.mTopListener == null) {
				if(_inst.mDictListeners.TryGetValue(listener, out methodList)) {
					if(!methodList.Contains(method)) {
						methodList.Add(method);
					}
					_inst.mDictListeners.Remove(listener);
					_inst.mTopListenerMethods = methodList;
					_inst.mTopListener = listener;
				} else {
					_inst.mTopListener = listener;
					_inst.mTopListenerMethods = new List<Func<WWWObject, bool>>();
					_inst.mTopListenerMethods.Add(method);
				}
			} else {
				throw new ArgumentException();
			}
		} else {
			if(listener == _inst.mTopListener) {
				throw new ArgumentException();
			}
			if(_inst.mDictListeners.TryGetValue(listener, out methodList)) {
				if(!methodList.Contains(method)) {
					methodList.Add(method);
				}
			} else {
				methodList = new List<Func<WWWObject, bool>>();
				methodList.Add(method);
				_inst.mDictListeners.Add(listener, methodList);
			}
		}
	}
	
	public static void AddListener(MonoBehaviour listener, Func<WWWObject, bool> method) {
		AddListener(listener, method, false);
	}
	
	/// <summary>
	/// Removing the top listener returns true and drops all its callbacks; otherwise the result is
	/// whether the dictionary held the listener.
	/// </summary>
	public static bool RemoveListener(MonoBehaviour listener) {
		if(listener == _inst.mTopListener) {
			_inst.mTopListener = null;
			_inst.mTopListenerMethods = null;
			return true;
		} else {
			return _inst.mDictListeners.Remove(listener);
		}
	}
	
	/// <summary>
	/// Removing a listener's last callback also removes the listener itself. For example, a top
	/// listener with one callback returns true and leaves mTopListener null.
	/// </summary>
	public static bool RemoveListener(MonoBehaviour listener, Func<WWWObject, bool> method) {
		if(listener == _inst.mTopListener) {
			if(_inst.mTopListenerMethods.Remove(method)) {
				if(_inst.mTopListenerMethods.Count == 0) {
					_inst.mTopListener = null;
					_inst.mTopListenerMethods = null;
				}
				return true;
			}
			return false;
		}
		var mdl = _inst.mDictListeners;
		List<Func<WWWObject, bool>> methodList;
		if(mdl.TryGetValue(listener, out methodList) &&
		methodList.Remove(method)) {
			if(methodList.Count == 0) {
				mdl.Remove(listener);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Top-listener callbacks run first, then each ordinary listener's; their boolean results are
	/// ignored.
	/// </summary>
	public static void MessageReceive(WWWObject o) {
		if(_inst.mTopListener != null) {
			foreach(Func<WWWObject, bool> method in _inst.mTopListenerMethods) {
				method(o);
			}
		}
		foreach(KeyValuePair<MonoBehaviour, List<Func<WWWObject, bool>>> kvp in _inst.mDictListeners) {
			foreach(Func<WWWObject, bool> method in kvp.Value) {
				method(o);
			}
		}
	}
	
	MonoBehaviour mTopListener;
	List<Func<WWWObject, bool>> mTopListenerMethods;
	Dictionary<MonoBehaviour, List<Func<WWWObject, bool>>> mDictListeners = new Dictionary<MonoBehaviour, List<Func<WWWObject, bool>>>();

	/// <summary>
	/// _hbl holds the time of the last send, negated while a reply is awaited. When not waiting, it
	/// sends after m_HeartbeatInterval seconds. When waiting, hhbl1 + hhbl0 is the time since
	/// sending, and after 45 seconds it sends again. For example, a send at 100 sets _hbl to -100,
	/// and at 146, 46 &gt; 45 triggers a resend.
	/// </summary>
	public void Heartbeat()
	{
		float hhbl0 = _hbl,  hhbl1 = Time.realtimeSinceStartup;
		if(hhbl0 < 0f ?  hhbl1 + hhbl0 > 45f : hhbl1 - hhbl0 > m_HeartbeatInterval) {
			_hbl = -hhbl1;
			new EvtHeartbeat();
		}
	}
	
	[NonSerialized]
	float _hbl;
	public float m_HeartbeatInterval;

	/// <summary>
	/// Makes _hbl positive again, so Heartbeat times the next interval from the last send. A reply
	/// that arrives while not waiting changes nothing.
	/// </summary>
	internal static void OnHeartBeatReturn() {
		if(_inst == null)
			return;
		float hhbl0 = _inst._hbl;
		if(hhbl0 < 0f)
			_inst._hbl = -hhbl0;
	}

	/// <summary>
	/// Clears sInit first so that IsMemoryEnable reports false, then flushes queued messages and
	/// unloads.
	/// </summary>
	public static void Clear() {
		sInit = false;
		FlushAllMessages();
		Unload();
	}
	
	#endregion
}

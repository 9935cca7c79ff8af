/*
 * Holds integers in the same keyed-or-plain scheme as the float wrapper, using two types.
 * CWorseInt is a serializable class, and CopyTo/CreateFromArray move its serialized pair (key,
 * encoded value) through two consecutive int array slots. WorseInt is a struct that stores the key
 * in mK as k - 256, so that 0 marks a default, never-assigned struct and -257 marks plain mode,
 * with mZ as the companion or raw value. When memory is enabled, every read of either type
 * re-encodes under a new key, so reading changes the stored fields.
 */
using UnityEngine;
using System;

[Serializable]
public class CWorseInt {
	[SerializeField]
	byte sVal;
	[SerializeField]
	int mVal;
	
	[NonSerialized]
	byte mK;
	[NonSerialized]
	int mV;
	
	[NonSerialized]
	bool b1;
	[NonSerialized]
	bool b2;
	[NonSerialized]
	int c;
	
	CWorseInt(int i) {
		b1 = false;
		if(WorseAgent.IsMemoryEnable) {
			sVal = WorseAgent.RandomKey;
			mVal = WorseAgent.StaticProcessInt(sVal, i, out c);
			b2 = false;
		} else {
			sVal = 0;
			mVal = i ^ -1;
			c = i;
			b2 = true;
		}
		mK = sVal;
		mV = mVal;
	}
	
	/// <summary>
	/// Only the serialized pair is restored and mK/mV stay 0, so unless both stored ints are 0 the
	/// first read sees a mismatch and rebuilds c.
	/// </summary>
	CWorseInt(int[] array, int start) {
		sVal = (byte)array[start];
		mVal = array[start+1];
	}
	
	public CWorseInt() : this(0) {
	}
	
	int V {
		get {
			int ret = 0;
			if(b1) {
				try {
					ret = WorseAgent.StaticProcessInt(sVal, mVal, c);
					sVal = WorseAgent.RandomKey;
					mVal = WorseAgent.StaticProcessInt(sVal, ret, out c);
				}
				catch(Exception ex) {
					WorseAgent.ResetWithException(ex);
				}
			} else if(mK != sVal || mV != mVal) {
				if(WorseAgent.IsMemoryEnable) {
					// Unlike the float version, the companion is derived from mVal alone.
					c = WorseAgent.StaticProcessInt(mVal);
					b1 = true;
					ret = V;
				} else {
					Exception ex = new Exception("Cannot retrieve value");
					WorseAgent.ResetWithException(ex);
				}
			} else {
				if(WorseAgent.IsMemoryEnable) {
					if(b2) {
						if((c&mVal)!=0) {
							Exception ex = new Exception("Invalid retrieve value");
							WorseAgent.ResetWithException(ex);
						} else {
							ret = c;
							sVal = WorseAgent.RandomKey;
							mVal = WorseAgent.StaticProcessInt(sVal, ret, out c);
							b2 = false;
							mK = sVal;
							mV = mVal;
						}
					} else {
						try {
							ret = WorseAgent.StaticProcessInt(sVal, mVal, c);
							sVal = WorseAgent.RandomKey;
							mVal = WorseAgent.StaticProcessInt(sVal, ret, out c);
							mK = sVal;
							mV = mVal;
						}
						catch(Exception ex) {
							WorseAgent.ResetWithException(ex);
						}
					}
				} else {
					if((c&mVal)!=0) {
						Exception ex = new Exception("Invalid retrieve value");
						WorseAgent.ResetWithException(ex);
					} else {
						ret = c;
					}
				}
			}
			return ret;
		}
	}

	/// <summary>
	/// Writes slots start and start+1, with the key widened to int; CreateFromArray reads the same
	/// layout back and truncates the key to a byte.
	/// </summary>
	public void CopyTo(int[] array, int start = 0) {
		array[start] = sVal;
		array[start+1] = mVal;
	}
	
	public static CWorseInt CreateFromArray(int[] array, int start = 0) {
		return new CWorseInt(array, start);
	}
	
	#region Addtional
	public override bool Equals(object obj) {
		// A non-CWorseInt argument falls through to int.Equals(object), which is true only for a
		// boxed int of equal value.
		CWorseInt other = obj as CWorseInt;
		if(!ReferenceEquals(other, null)) {
			return V == other.V;
		}
		return V.Equals(obj);
	}
	
	public override int GetHashCode() {
		return V.GetHashCode();
	}
	
	public override string ToString() {
		return V.ToString();
	}
	
	public static implicit operator int(CWorseInt value) {
		return value.V;
	}
	
	public static implicit operator CWorseInt(int value) {
		return new CWorseInt(value);
	}

	public static bool operator == (CWorseInt d, CWorseInt o) {
		return d.V == o.V;
	}
	
	public static bool operator != (CWorseInt d, CWorseInt o) {
		return d.V != o.V;
	}
	
	public static bool operator == (CWorseInt d, WorseInt o) {
		return d.V == (int)o;
	}
	
	public static bool operator != (CWorseInt d, WorseInt o) {
		return d.V != (int)o;
	}
	
	public static bool operator == (CWorseInt d, int o) {
		return d.V == o;
	}
	
	public static bool operator != (CWorseInt d, int o) {
		return d.V != o;
	}
	
	public static bool operator == (int o, CWorseInt d) {
		return d.V == o;
	}
	
	public static bool operator != (int o, CWorseInt d) {
		return d.V != o;
	}
	#endregion
}

public struct WorseInt {
	int mK;
	int mV;
	int mZ;
	
	public WorseInt(int v) {
		mK = mV = mZ = 0;
		V = v;
	}
	
	int V {
		get {
			int ret = 0;
			// A keyed write turns a byte key 0..255 into -256..-1 and plain mode uses -257, so mK
			// is 0 only for a default struct.
			if(0 == mK) {
				// A zeroed struct reads as 0 and is encoded on the spot; a nonzero mV or mZ with
				// mK 0 cannot come from the setter.
				if(mV == 0 && mZ == 0) {
					V = 0;
				} else {
					Exception ex = new Exception("Exceptional initialization");
					WorseAgent.ResetWithException(ex);
				}
			} else if(-257 == mK) {
				if((mZ&mV)!=0) {
					Exception ex = new Exception("Invalid retrieve value");
					WorseAgent.ResetWithException(ex);
				} else {
					ret = mZ;
					// With memory enabled, a plain value is stored again in keyed form on its
					// first read.
					if(WorseAgent.IsMemoryEnable) {
						V = ret;
					}
				}
			} else {
				try {
					// Adding 256 recovers the key; for k = 5 the setter stored -251.
					ret = WorseAgent.DynamicProcessInt(mK+256, mV, mZ);
					V = ret;
				}
				catch(Exception ex) {
					WorseAgent.ResetWithException(ex);
				}
			}
			return ret;
		}
		set {
			if(WorseAgent.IsMemoryEnable) {
				int k = WorseAgent.RandomKey;
				mK = k - 256;
				// mZ receives the companion that DynamicProcessInt needs to decode mV later.
				mV = WorseAgent.DynamicProcessInt(k, value, out mZ);
			} else {
				mK = -257;
				mZ = value;
				// In plain form, mZ is the value and mV its complement, checked on read by (mZ &
				// mV) == 0.
				mV = mZ ^ -1;
			}
		}
	}

	#region Addtional
	public override bool Equals(object obj) {
		if(obj is WorseInt) {
			return V == ((WorseInt)obj).V;
		}
		return V.Equals(obj);
	}
	
	public override int GetHashCode() {
		return V.GetHashCode();
	}
	
	public override string ToString() {
		return V.ToString();
	}
	
	public static int ToInt32(WorseInt value) {
		return value.V;
	}
	
	public static implicit operator WorseInt(int value) {
		return new WorseInt(value);
	}
	
	public static implicit operator int(WorseInt value) {
		return value.V;
	}
	
	/// <summary>
	/// value passes through its implicit int conversion, which re-encodes it, and the int is then
	/// encoded afresh in the new struct.
	/// </summary>
	public static implicit operator WorseInt(CWorseInt value) {
		return new WorseInt(value);
	}

	public static bool operator == (WorseInt d, WorseInt o) {
		return d.V == o.V;
	}
	
	public static bool operator != (WorseInt d, WorseInt o) {
		return d.V != o.V;
	}
	
	public static bool operator == (WorseInt d, CWorseInt o) {
		return d.V == (int)o;
	}
	
	public static bool operator != (WorseInt d, CWorseInt o) {
		return d.V != (int)o;
	}
	
	public static bool operator == (WorseInt d, int o) {
		return d.V == o;
	}
	
	public static bool operator != (WorseInt d, int o) {
		return d.V != o;
	}
	
	public static bool operator == (int o, WorseInt d) {
		return d.V == o;
	}
	
	public static bool operator != (int o, WorseInt d) {
		return d.V != o;
	}
	
	/// <summary>
	/// val is a copy, so the getter decodes, the setter stores the incremented value, and the
	/// result is read back and wrapped in a new WorseInt. int.MaxValue wraps to int.MinValue in the
	/// default unchecked context.
	/// </summary>
	public static WorseInt operator ++ (WorseInt val) {
		val.V++;
		return val.V;
	}
	
	public static WorseInt operator -- (WorseInt val) {
		val.V--;
		return val.V;
	}
	#endregion
}

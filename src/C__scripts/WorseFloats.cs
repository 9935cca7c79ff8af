/*
 * Keeps a float in a Unity-serializable object whose serialized pair (sVal, mVal) does not hold
 * the float's bits directly, and decodes it and re-encodes it under a fresh WorseAgent.RandomKey
 * on every read. When WorseAgent.IsMemoryEnable is false, the raw bits sit in c, their complement
 * goes in mVal, and the key is 0. The non-serialized mK/mV copy the pair after this class writes
 * it, so the getter can tell when the serialized fields were replaced and then rebuild c.
 * Inconsistencies are reported through WorseAgent.ResetWithException.
 */
using UnityEngine;
using System;

[Serializable]
public class CWorseFloat {
	[SerializeField]
	byte sVal;
	[SerializeField]
	int mVal;
	
	/// <summary>
	/// mK/mV hold the pair as this class last wrote it. b1 marks that c was rebuilt from a replaced
	/// pair. b2 marks a value still in plain form from construction, and c is the companion needed
	/// to decode mVal.
	/// </summary>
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
	
	CWorseFloat(float f) {
		b1 = false;
		if(WorseAgent.IsMemoryEnable) {
			sVal = WorseAgent.RandomKey;
			mVal = WorseAgent.StaticProcessFloat(sVal, f, out c);
			b2 = false;
		} else {
			// In plain form, c holds the IEEE 754 bits (1065353216 for 1.0f) and mVal holds their
			// bitwise complement, so c & mVal is 0 while both agree.
			c = F2I(f);
			sVal = 0;
			mVal = c ^ -1;
			b2 = true;
		}
		mK = sVal;
		mV = mVal;
	}
	
	public CWorseFloat() : this(0f) {
	}
	
	float V {
		get {
			float ret = 0;
			if(b1) {
				try {
					ret = WorseAgent.StaticProcessFloat(sVal, mVal, c);
					sVal = WorseAgent.RandomKey;
					mVal = WorseAgent.StaticProcessFloat(sVal, ret, out c);
				}
				catch(Exception ex) {
					WorseAgent.ResetWithException(ex);
				}
			} else if(mK != sVal || mV != mVal) {
				if(WorseAgent.IsMemoryEnable) {
					c = WorseAgent.StaticProcessFloat(sVal, mVal);
					// b1 is never cleared, so every later read of this instance takes the first
					// branch, and mK/mV are no longer refreshed.
					b1 = true;
					ret = V;
				} else {
					Exception ex = new Exception("Cannot retrieve value");
					WorseAgent.ResetWithException(ex);
				}
			} else {
				if(WorseAgent.IsMemoryEnable) {
					// This is the first read after a plain-mode construction while memory is now
					// enabled: the complement is checked and the value moves to keyed form.
					if(b2) {
						if((c&mVal)!=0) {
							Exception ex = new Exception("Invalid retrieve value");
							WorseAgent.ResetWithException(ex);
						} else {
							ret = I2F(c);
							sVal = WorseAgent.RandomKey;
							mVal = WorseAgent.StaticProcessFloat(sVal, ret, out c);
							b2 = false;
							mK = sVal;
							mV = mVal;
						}
					} else {
						try {
							ret = WorseAgent.StaticProcessFloat(sVal, mVal, c);
							sVal = WorseAgent.RandomKey;
							mVal = WorseAgent.StaticProcessFloat(sVal, ret, out c);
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
						ret = I2F(c);
					}
				}
			}
			return ret;
		}
	}
	
	public static float I2F(int i) {
		return BitConverter.ToSingle(BitConverter.GetBytes(i), 0);
	}

	public static int F2I(float f) {
		return BitConverter.ToInt32(BitConverter.GetBytes(f), 0);
	}
	
	#region Addtional
	/// <summary>
	/// Equals uses float.Equals, which treats NaN as equal to NaN, while the == operators below use
	/// float ==, where NaN never equals itself.
	/// </summary>
	public override bool Equals(object obj) {
		if(obj is CWorseFloat) {
			return V.Equals(((CWorseFloat)obj).V);
		}
		return V.Equals(obj);
	}
	
	public override int GetHashCode() {
		return V.GetHashCode();
	}
	
	public override string ToString() {
		return V.ToString();
	}
	
	public static implicit operator float(CWorseFloat value) {
		return value.V;
	}

	public static implicit operator CWorseFloat(float value) {
		return new CWorseFloat(value);
	}

	public static bool operator == (CWorseFloat d, CWorseFloat o) {
		return d.V == o.V;
	}
	
	public static bool operator != (CWorseFloat d, CWorseFloat o) {
		return d.V != o.V;
	}
	
	public static bool operator == (CWorseFloat d, WorseFloat o) {
		return d.V == (float)o;
	}
	
	public static bool operator != (CWorseFloat d, WorseFloat o) {
		return d.V != (float)o;
	}
	
	public static bool operator == (CWorseFloat d, float o) {
		return d.V == o;
	}
	
	public static bool operator != (CWorseFloat d, float o) {
		return d.V != o;
	}
	
	public static bool operator == (float o, CWorseFloat d) {
		return d.V == o;
	}
	
	public static bool operator != (float o, CWorseFloat d) {
		return d.V != o;
	}
	#endregion
}

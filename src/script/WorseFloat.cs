/*
 * Stores a float as three ints: key-based storage through WorseAgent when
 * WorseAgent.IsMemoryEnable is set, or else the float's bits plus their complement. All
 * comparisons, hashing and ToString go through the decoding getter.
 */
using System;

public struct WorseFloat {
	private int mK;
	private int mV;
	private int mZ;

	public WorseFloat(float v) {
		mK = 0;
		mV = 0;
		mZ = 0;
		V = v;
	}

	private float V {
		get {
			float result = 0f;
			// A default struct has all three fields zero; it is written as 0f so later reads take
			// a normal branch.
			if (mK == 0) {
				if (mV == 0 && mZ == 0) {
					V = 0f;
				} else {
					Exception initError = new Exception("Exceptional initialization");
					WorseAgent.ResetWithException(initError);
				}
			} else if (mK == -258) {
				// The setter writes mV as ~mZ, so mZ & mV is zero when both fields are intact.
				if ((mZ & mV) != 0) {
					Exception retrieveError = new Exception("Invalid retrieve value");
					WorseAgent.ResetWithException(retrieveError);
				} else {
					result = CWorseFloat.I2F(mZ);
					// Moves the value to key-based storage if IsMemoryEnable was turned on after
					// the write.
					if (WorseAgent.IsMemoryEnable) {
						V = result;
					}
				}
			} else {
				try {
					// Adding 257 undoes the offset from the setter, so the original key is passed
					// back.
					result = WorseAgent.DynamicProcessFloat(mK + 257, mV, mZ);
					V = result;
				} catch (Exception ex) {
					WorseAgent.ResetWithException(ex);
				}
			}
			// Error paths leave result at 0f.
			return result;
		}
		set {
			if (WorseAgent.IsMemoryEnable) {
				int key = WorseAgent.RandomKey;
				// Storing key - 257 keeps mK off both zero and -258 for most keys.
				mK = key - 257;
				mV = WorseAgent.DynamicProcessFloat(key, value, out mZ);
			} else {
				mK = -258;
				mZ = CWorseFloat.F2I(value);
				mV = ~mZ;
			}
		}
	}

	public override bool Equals(object obj) {
		if (obj is WorseFloat) {
			return V.Equals(((WorseFloat)obj).V);
		}
		return V.Equals(obj);
	}

	public override int GetHashCode() {
		return V.GetHashCode();
	}

	public override string ToString() {
		return V.ToString();
	}

	public static implicit operator WorseFloat(float value) {
		return new WorseFloat(value);
	}

	public static implicit operator float(WorseFloat value) {
		return value.V;
	}

	public static implicit operator WorseFloat(CWorseFloat value) {
		return new WorseFloat((float)value);
	}

	public static bool operator ==(WorseFloat d, WorseFloat o) {
		return d.V == o.V;
	}

	public static bool operator !=(WorseFloat d, WorseFloat o) {
		return !(d.V == o.V);
	}

	public static bool operator ==(WorseFloat d, CWorseFloat o) {
		return d.V == (float)o;
	}

	public static bool operator !=(WorseFloat d, CWorseFloat o) {
		return !(d.V == (float)o);
	}

	public static bool operator ==(WorseFloat d, float o) {
		return d.V == o;
	}

	public static bool operator !=(WorseFloat d, float o) {
		return !(d.V == o);
	}

	public static bool operator ==(float o, WorseFloat d) {
		return d.V == o;
	}

	public static bool operator !=(float o, WorseFloat d) {
		return !(d.V == o);
	}
}

/*
 * Stores arrays and Vector3 values in Unity PlayerPrefs by joining their elements into one string
 * per key, then splitting that string on read. Numeric and bool arrays use '|' as the separator.
 * String arrays take a separator argument that defaults to a newline. Each Set method returns
 * false for an empty array, or when PlayerPrefs.SetString throws, and leaves any earlier value in
 * place. Each Get method returns an empty array when the key is absent; the overloads with
 * defaultValue and defaultSize build a filled array instead, but a stored value always wins over
 * those defaults.
 */
using System;
using UnityEngine;
using System.Text;

/// <summary>
/// 原来 building 中的一些替换函数
/// </summary>
public static class PlayerPrefsX
{
	
	/// <summary>
	/// 保存Vector3
	/// </summary>
	/// <param name="key"></param>
	/// <param name="vector"></param>
	/// <returns></returns>
	public static bool SetVector3(string key, Vector3 vector)
	{
		// The vector is stored as a three-element float array, e.g. (1, 2.5, 0) becomes "1|2.5|0",
		// so GetFloatArray on the same key also reads it.
		return SetFloatArray(key, new float[] {vector.x, vector.y, vector.z});
	}
	
	/// <summary>
	/// 取Vector3
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static Vector3 GetVector3(string key)
	{
		float[] tmp = GetFloatArray(key);
		// A missing key gives an empty array and so Vector3.zero; elements past the third are
		// ignored.
		if(tmp.Length < 3)
			return Vector3.zero;
		else
			return new Vector3(tmp[0], tmp[1], tmp[2]);
	}
	
	/// <summary>
	/// 保存bool数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="boolArray"></param>
	/// <returns></returns>
	public static bool SetBoolArray(string key, params bool[] boolArray)
	{
		// Nothing is written for an empty array, so the old value under the key stays.
		if (boolArray.Length == 0)
		{
			return false;
		}
		
		StringBuilder stringBuilder = new StringBuilder();
		
		// Separators go only between elements: {true, false} becomes "True|False" with no trailing
		// '|', which Split turns back into exactly two parts.
		for (int i = 0; i < boolArray.Length - 1; i++)
		{
			stringBuilder.Append(boolArray[i]).Append("|");
		}
		stringBuilder.Append(boolArray[boolArray.Length - 1]);
		try
		{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch (System.Exception)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// 获取bool数组
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static bool[] GetBoolArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Each part is parsed with Convert.ToBoolean, which accepts the "True"/"False" text
			// that Append(bool) wrote; a part that is not such text throws.
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			bool[] boolArray = new bool[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				boolArray[i] = Convert.ToBoolean(stringArray[i]);
			}
			
			return boolArray;
		}
		
		return new bool[0];
	}
	
	/// <summary>
	/// 获取bool数组
	/// </summary>
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
	{
		// When the key exists, the stored length is returned and defaultSize is ignored, e.g. a
		// stored "True|True" with defaultSize 5 gives two elements.
		if (PlayerPrefs.HasKey(key))
		{
			return GetBoolArray(key);
		}
		
		// defaultSize 0 gives an empty array; a negative size throws from the array allocation.
		bool[] boolArray = new bool[defaultSize];
		for (int i = 0; i < defaultSize; i++)
		{
			boolArray[i] = defaultValue;
		}
		
		return boolArray;
	}
	
	
	/// <summary>
	/// 保存int数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="intArray"></param>
	/// <returns></returns>
	public static bool SetIntArray(string key, params int[] intArray)
	{
		if (intArray.Length == 0)
		{
			return false;
		}
		
		StringBuilder stringBuilder = new StringBuilder();
		
		// Same layout as the bool case: {3, 10, 7} is stored as "3|10|7".
		for (int i = 0; i < intArray.Length - 1; i++)
		{
			stringBuilder.Append(intArray[i]).Append("|");
		}
		stringBuilder.Append(intArray[intArray.Length - 1]);
		try
		{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch (System.Exception)
		{
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// 获取int数组
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static int[] GetIntArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			int[] intArray = new int[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				// Convert.ToInt32 throws on a part that is not an integer, for example a float
				// written under the same key.
				intArray[i] = Convert.ToInt32(stringArray[i]);
			}
			
			return intArray;
		}
		
		return new int[0];
	}
	
	/// <summary>
	/// 获取int数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="defaultValue"></param>
	/// <param name="defaultSize"></param>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return GetIntArray(key);
		}
		
		int[] intArray = new int[defaultSize];
		for (int i = 0; i < defaultSize; i++)
		{
			intArray[i] = defaultValue;
		}
		
		return intArray;
	}
	
	/// <summary>
	/// 保存float数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="floatArray"></param>
	/// <returns></returns>
	public static bool SetFloatArray(string key, params float[] floatArray)
	{
		if (floatArray.Length == 0)
		{
			return false;
		}
		
		StringBuilder stringBuilder = new StringBuilder();
		
		for (int i = 0; i < floatArray.Length - 1; i++)
		{
			stringBuilder.Append(floatArray[i]).Append("|");
		}
		stringBuilder.Append(floatArray[floatArray.Length - 1]);
		try
		{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch (System.Exception)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// 获取float数组
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static float[] GetFloatArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string[] stringArray = PlayerPrefs.GetString(key).Split('|');
			float[] floatArray = new float[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				floatArray[i] = Convert.ToSingle(stringArray[i]);
			}
			
			return floatArray;
		}
		
		return new float[0];
	}
	
	/// <summary>
	/// 获取float数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="defaultValue"></param>
	/// <param name="defaultSize"></param>
	/// <returns></returns>
	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return GetFloatArray(key);
		}
		
		float[] floatArray = new float[defaultSize];
		for (int i = 0; i < defaultSize; i++)
		{
			floatArray[i] = defaultValue;
		}
		
		return floatArray;
	}
	
	/// <summary>
	/// 保存string数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="stringArray"></param>
	/// <returns></returns>
	public static bool SetStringArray(string key, char separator, params string[] stringArray)
	{
		if (stringArray.Length == 0)
		{
			return false;
		}
		try
		{
			// Elements are joined with the given separator, so an element that itself contains the
			// separator comes back as several elements when read with the same separator.
			PlayerPrefs.SetString(key, String.Join(separator.ToString(), stringArray));
		}
		catch (System.Exception)
		{
			return false;
		}
		
		return true;
	}
	
	public static bool SetStringArray(string key, params string[] stringArray)
	{
		// Newline is the default separator, matching the GetStringArray overloads that take no
		// separator.
		return SetStringArray(key, '\n', stringArray);
	}
	
	
	/// <summary>
	/// 获取string数组
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static string[] GetStringArray(string key, char separator)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// A stored empty string reads back as one empty element, not as an empty array.
			return PlayerPrefs.GetString(key).Split(separator);
		}
		
		return new string[0];
	}
	
	public static string[] GetStringArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Uses the newline default, so it only matches values written with that separator.
			return PlayerPrefs.GetString(key).Split('\n');
		}
		
		return new string[0];
	}
	
	/// <summary>
	/// 获取string数组
	/// </summary>
	/// <param name="key"></param>
	/// <param name="defaultValue"></param>
	/// <param name="defaultSize"></param>
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// As in the other default overloads, an existing key returns its split value
			// regardless of defaultSize.
			return PlayerPrefs.GetString(key).Split(separator);
		}
		
		string[] stringArray = new string[defaultSize];
		for (int i = 0; i < defaultSize; i++)
		{
			stringArray[i] = defaultValue;
		}
		
		return stringArray;
	}
	
	public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
	{
		return GetStringArray(key, '\n', defaultValue, defaultSize);
	}
}

/*
 * Base class for HTTP request messages. The api constructor stores the API name in SendData and
 * hands the message to WorseAgent.PushMessage; subclasses add further fields through the AddData
 * helpers and override encode and decode. OnResponse runs the base handling, then decode, then
 * WorseAgent.MessageReceive. The AddData overloads write to SendData, a nested ArrayList or a
 * nested Hashtable, converting the wrapped number types to plain int or float first. The Get
 * helpers read RecvData, or a loose value, through System.Convert.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/****************************************************************/
/*			  			WWW请求消息							*/
/****************************************************************/

/// <summary>
/// WWW请求消息
/// </summary>
public class WWWMessage : WWWObject
{
	public WWWMessage()
	{

	}

	public WWWMessage(string api)
	{
		// 设置请求的api到数据中，这个数据会在写到请求体的时候处理
		AddData("api_name", api);
		// The message is pushed during construction, before a subclass constructor body has added
		// its own fields.
		WorseAgent.PushMessage(this);
	}

	/// <summary>
	/// 将请求的数据编码到数据体中
	/// </summary>
	public virtual void encode()
	{

	}

	/// <summary>
	/// 将返回的数据解析出来存放到缓存环境对象
	/// </summary>
	public virtual void decode()
	{

	}

	/// <summary>
	/// 收到消息后的处理
	/// </summary>
	/// <param name="o">Object.</param>
	public override void OnResponse(object o)
	{
		base.OnResponse(o);
		// decode runs after the base response handling and before MessageReceive, so anything
		// decode stores is in place when receivers are notified.
		this.decode();
		WorseAgent.MessageReceive(this);
	}

	/// <summary>
	/// 往_sendData中添加数据
	/// </summary>
	/// <param name="key"></param>
	/// <param name="v"></param>
	protected void AddData(string key, bool v)
	{
		// Hashtable.Add throws if the key is already present, so each key can be added only once
		// per message.
		SendData.Add(key, v);
	}

	protected void AddData(string key, int v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, long v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, float v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, double v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, string v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, Hashtable v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, ArrayList v)
	{
		SendData.Add(key, v);
	}

	protected void AddData(string key, WorseInt v)
	{
		// Wrapped values are stored as their plain int or float value, not as the wrapper object.
		SendData.Add(key, (int)v);
	}

	protected void AddData(string key, WorseFloat v)
	{
		SendData.Add(key, (float)v);
	}

	protected void AddData(string key, CWorseInt v)
	{
		SendData.Add(key, (int)v);
	}

	protected void AddData(string key, CWorseFloat v)
	{
		SendData.Add(key, (float)v);
	}

	/// <summary>
	/// 对于ArrayList规定使用requireArray获取
	/// </summary>
	/// <returns></returns>
	protected ArrayList RequireArrayList(string key)
	{
		ArrayList aList;
		if (SendData.ContainsKey(key))
		{
			// An existing entry that is not an ArrayList yields null from the as-cast.
			aList = SendData[key] as ArrayList;
		}
		else
		{
			// The new empty list is registered under the key at once, so later appends to it land
			// in SendData.
			aList = new ArrayList();
			AddData(key, aList);
		}

		return aList;
	}

	protected void CheckArrayList(string key)
	{
		Hashtable ht = SendData;
		ArrayList aList = (ArrayList)ht[key];
		// Removes the key when its list stayed empty; the key must exist, since a missing key
		// gives a null list here.
		if (aList.Count == 0)
		{
			SendData.Remove(key);
		}
	}

	protected void AddData(ArrayList key, bool v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, int v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, float v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, double v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, string v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, Hashtable v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, ArrayList v)
	{
		key.Add(v);
	}

	protected void AddData(ArrayList key, WorseInt v)
	{
		key.Add((int)v);
	}

	protected void AddData(ArrayList key, WorseFloat v)
	{
		key.Add((float)v);
	}

	protected void AddData(ArrayList key, CWorseInt v)
	{
		key.Add((int)v);
	}

	protected void AddData(ArrayList key, CWorseFloat v)
	{
		key.Add((float)v);
	}

	protected void AddData(Hashtable ht, string key, bool v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, int v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, float v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, double v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, string v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, Hashtable v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, ArrayList v)
	{
		ht.Add(key, v);
	}

	protected void AddData(Hashtable ht, string key, WorseInt v)
	{
		ht.Add(key, (int)v);
	}

	protected void AddData(Hashtable ht, string key, WorseFloat v)
	{
		ht.Add(key, (float)v);
	}

	protected void AddData(Hashtable ht, string key, CWorseInt v)
	{
		ht.Add(key, (int)v);
	}
	
	protected void AddData(Hashtable ht, string key, CWorseFloat v)
	{
		ht.Add(key, (float)v);
	}

	/// <summary>
	/// 获取整型数据
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public int GetInteger(string key)
	{
		// A missing key yields null from the Hashtable, which Convert.ToInt32 turns into 0;
		// GetString likewise gives an empty string, and GetBoolean gives false.
		return Convert.ToInt32(RecvData[key]);
	}

	public static int GetInteger(object value)
	{
		return Convert.ToInt32(value);
	}

	public long GetLongInteger(string key)
	{
		return Convert.ToInt64(RecvData[key]);
	}

	public static long GetLongInteger(object value)
	{
		return Convert.ToInt64(value);
	}

	public string GetString(string key)
	{
		return Convert.ToString(RecvData[key]);
	}

	public static string GetString(object value)
	{
		return Convert.ToString(value);
	}

	public bool GetBoolean(string key)
	{
		return Convert.ToBoolean(RecvData[key]);
	}

	public static bool GetBoolean(object value)
	{
		return Convert.ToBoolean(value);
	}

	public Hashtable GetHashtable(string key)
	{
		// Returns null when the key is missing or holds another type.
		return RecvData[key] as Hashtable;
	}

	public static Hashtable GetHashtable(object value)
	{
		return value as Hashtable;
	}

	public ArrayList GetArrayList(string key)
	{
		return RecvData[key] as ArrayList;
	}

	public static ArrayList GetArrayList(object value)
	{
		return value as ArrayList;
	}

	/// <summary>
	/// 把字符串转换为整型。
	/// 当不知道key的类型时，建议用这个，因为对于config配置文件的，会出现Convert不了的情况
	/// </summary>
	/// <param name="key"></param>
	/// <param name="def"></param>
	/// <returns></returns>
	public int GetIntegerOrDefaultForString(string key, int def = 0)
	{
		return GetIntegerOrDefault(RecvData[key], def);
	}

	/// <summary>
	/// 把对象转换为整型；如果是空字符串，则返回默认值
	/// </summary>
	/// <param name="obj">值</param>
	/// <param name="def">默认值</param>
	/// <returns>对应数据或默认数据</returns>
	public static int GetIntegerOrDefault(object obj, int def = 0)
	{
		// Only the empty string maps to def: "" gives def, "12" gives 12, and null gives 0 through
		// Convert.
		return String.Empty.Equals(obj) ? def : Convert.ToInt32(obj);
	}

	public static int GetIntegerOrDefault(Hashtable ht, string key, int def = 0)
	{
		// Here def is used only for a missing key; a present value is converted without the
		// empty-string check.
		return ht.ContainsKey(key) ? Convert.ToInt32(ht[key]) : def;
	}
}

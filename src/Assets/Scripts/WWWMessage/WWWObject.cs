using System.Collections;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WorseAgentCore")]

/// <summary>
/// 经WorseAgent发送的请求：发送数据与服务器返回的数据
/// </summary>
public class WWWObject
{
	Hashtable mSendData = new Hashtable();
	Hashtable mRecvData;

	/// <summary>
	/// 请求的数据，发送时才被序列化
	/// </summary>
	protected internal Hashtable SendData
	{
		get { return mSendData; }
	}

	/// <summary>
	/// 服务器返回的数据
	/// </summary>
	protected Hashtable RecvData
	{
		get { return mRecvData; }
	}

	/// <summary>
	/// 是否按顺序逐个发送
	/// </summary>
	public virtual bool IsSequenced
	{
		get { return true; }
	}

	/// <summary>
	/// 收到服务器返回的数据
	/// </summary>
	public virtual void OnResponse(object o)
	{
		mRecvData = o as Hashtable;
	}
}

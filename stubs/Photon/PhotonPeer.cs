// Stand-in for Photon's client library (Photon3Unity3D, ExitGames.Client.Photon): PhotonPeer connects over TCP to
// "host:port" (the game server stand-in's chat socket; TCP whatever protocol is asked for), sends operations
// and pings, and a background thread receives. As in Photon, nothing reaches the listener by itself: Service() sends
// what OpCustom queued and delivers, on the caller's thread, the status changes, operation responses and events
// received since. RoundTripTime is measured by the pings sent each TimePingInterval; a ping left unanswered for
// DisconnectTimeout ms ends the connection with TimeoutDisconnect. A lost connection reports its cause, then
// Disconnect. The frames are those of Protocol.cs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1
	}

	public enum DebugLevel : byte
	{
		ERROR = 1,
		WARNING = 2
	}

	public enum PeerStateValue : byte
	{
		Disconnected = 0,
		Connecting = 1,
		InitializingApplication = 2,
		Connected = 3
	}

	public enum StatusCode
	{
		Connect = 1,
		Disconnect = 2,
		Exception = 3,
		ExceptionOnConnect = 4,
		SecurityExceptionOnConnect = 5,
		ExceptionOnReceive = 6,
		TimeoutDisconnect = 7,
		DisconnectByServer = 8,
		DisconnectByServerUserLimit = 9,
		DisconnectByServerLogic = 10
	}

	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnEvent(EventData eventData);
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters;
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public Dictionary<byte, object> Parameters;
	}

	public class PhotonPeer
	{
		readonly IPhotonPeerListener m_Listener;
		readonly Queue<Action> m_Incoming = new Queue<Action>();
		readonly Queue<byte[]> m_Outgoing = new Queue<byte[]>();
		readonly Stopwatch m_Clock = Stopwatch.StartNew();
		TcpClient m_Client;
		int m_Connection;
		long m_PingSent = -1;
		long m_LastPing;

		public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol)
		{
			m_Listener = listener;
		}

		public int DisconnectTimeout { get; set; } = 10000;
		public int SentCountAllowance { get; set; } = 5;
		public int TimePingInterval { get; set; } = 1000;
		public int WarningSize { get; set; } = 100;
		public PeerStateValue PeerState { get; private set; }
		public int RoundTripTime { get; private set; }

		public bool Connect(string serverAddress, string applicationName)
		{
			int colon = serverAddress == null ? -1 : serverAddress.LastIndexOf(':');
			int port;
			if (PeerState != PeerStateValue.Disconnected || colon < 0 || !int.TryParse(serverAddress.Substring(colon + 1), out port))
				return false;
			string host = serverAddress.Substring(0, colon);
			int connection;
			TcpClient client = new TcpClient();
			lock (m_Incoming)
			{
				connection = ++m_Connection;
				m_Incoming.Clear();
				m_Client = client;
			}
			m_Outgoing.Clear();
			m_PingSent = -1;
			PeerState = PeerStateValue.Connecting;
			new Thread(() => Receive(client, connection, host, port, applicationName)) { IsBackground = true, Name = "PhotonPeer" }.Start();
			return true;
		}

		public void Disconnect()
		{
			if (PeerState == PeerStateValue.Disconnected)
				return;
			Close();
			PeerState = PeerStateValue.Disconnected;
			Post(m_Connection, () => m_Listener.OnStatusChanged(StatusCode.Disconnect));
		}

		public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
		{
			if (PeerState != PeerStateValue.Connected)
				return false;
			m_Outgoing.Enqueue(new Frame(Frame.Operation, customOpCode, 0, customOpParameters).ToBytes());
			return true;
		}

		public void Service()
		{
			if (PeerState == PeerStateValue.Connected)
			{
				long now = m_Clock.ElapsedMilliseconds;
				if (m_PingSent >= 0 && now - m_PingSent > DisconnectTimeout)
				{
					Drop(StatusCode.TimeoutDisconnect);
				}
				else
				{
					if (m_PingSent < 0 && now - m_LastPing >= TimePingInterval)
					{
						m_PingSent = now;
						m_Outgoing.Enqueue(new Frame(Frame.Ping, 0, 0, new Dictionary<byte, object> { { 0, now } }).ToBytes());
					}
					try
					{
						NetworkStream stream = m_Client.GetStream();
						while (m_Outgoing.Count > 0)
							stream.Write(m_Outgoing.Dequeue());
					}
					catch (Exception e)
					{
						m_Listener.DebugReturn(DebugLevel.ERROR, e.Message);
						Drop(StatusCode.Exception);
					}
				}
			}
			while (true)
			{
				Action next;
				lock (m_Incoming)
				{
					if (m_Incoming.Count == 0)
						break;
					if (m_Incoming.Count > WarningSize)
						m_Listener.DebugReturn(DebugLevel.WARNING, "incoming queue holds " + m_Incoming.Count + " commands");
					next = m_Incoming.Dequeue();
				}
				next();
			}
		}

		// delivered by Service() unless the connection has been closed or replaced since
		void Post(int connection, Action action)
		{
			lock (m_Incoming)
			{
				if (connection == m_Connection)
					m_Incoming.Enqueue(() => { if (connection == m_Connection) action(); });
			}
		}

		void Close()
		{
			lock (m_Incoming)
			{
				m_Connection++;
				m_Client.Close();
			}
			m_Outgoing.Clear();
		}

		// the cause, then Disconnect (unless the listener has connected again meanwhile)
		void Drop(StatusCode status)
		{
			Close();
			PeerState = PeerStateValue.Disconnected;
			int connection = m_Connection;
			m_Listener.OnStatusChanged(status);
			if (connection == m_Connection)
				m_Listener.OnStatusChanged(StatusCode.Disconnect);
		}

		void Receive(TcpClient client, int connection, string host, int port, string applicationName)
		{
			bool accepted = false;
			try
			{
				client.Connect(host, port);
				Post(connection, () => PeerState = PeerStateValue.InitializingApplication);
				NetworkStream stream = client.GetStream();
				stream.Write(new Frame(Frame.Init, 0, 0, new Dictionary<byte, object> { { 0, applicationName } }).ToBytes());
				Frame f;
				while ((f = Frame.Read(stream)) != null)
				{
					Frame frame = f;
					switch (f.Kind)
					{
						case Frame.Init:
							accepted = true;
							Post(connection, () =>
							{
								PeerState = PeerStateValue.Connected;
								m_LastPing = m_Clock.ElapsedMilliseconds;
								m_Listener.OnStatusChanged(StatusCode.Connect);
							});
							break;
						case Frame.Ping:
							long now = m_Clock.ElapsedMilliseconds;
							int rtt = (int)(now - (long)f.Parameters[0]);
							Post(connection, () =>
							{
								RoundTripTime = rtt;
								m_PingSent = -1;
								m_LastPing = now;
							});
							break;
						case Frame.Response:
							Post(connection, () => m_Listener.OnOperationResponse(new OperationResponse { OperationCode = frame.Code, ReturnCode = frame.Return, Parameters = frame.Parameters }));
							break;
						case Frame.Event:
							Post(connection, () => m_Listener.OnEvent(new EventData { Code = frame.Code, Parameters = frame.Parameters }));
							break;
						case Frame.Close:
							Post(connection, () => Drop(frame.Code == 1 ? StatusCode.DisconnectByServerLogic : frame.Code == 2 ? StatusCode.DisconnectByServerUserLimit : StatusCode.DisconnectByServer));
							return;
					}
				}
				Post(connection, () => Drop(StatusCode.DisconnectByServer));
			}
			catch (Exception e)
			{
				Post(connection, () =>
				{
					m_Listener.DebugReturn(DebugLevel.ERROR, e.Message);
					Drop(accepted ? StatusCode.ExceptionOnReceive : StatusCode.ExceptionOnConnect);
				});
			}
		}
	}
}

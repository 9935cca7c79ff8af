namespace EZProtocol
{
	// events the chat socket pushes (the code of a Photon event)
	public enum EventCode : byte
	{
		MSG_CHAT = 1,
		MSG_NOTIFY = 2,
		MSG_REQUESTARMY = 3,
		SCINVITE = 4,
		SCSENDARMY = 5,
		SC_KICKEDOUT = 6,
		SC_PAY_COMPLETE = 7,
		SC_SECRETLOG = 8,
		SC_CWMAP_IN = 9,
		SC_GUILD_RETASK = 10,
		SC_GUILD_LEVELUP = 11,
		SC_CITYWARMAPINFO = 12,
		SC_GCHAT = 13,
		SC_BATTLELOG_UTIF = 14,
		SC_BATTLELOG_WF = 15
	}
}

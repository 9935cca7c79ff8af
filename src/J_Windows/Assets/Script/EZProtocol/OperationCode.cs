namespace EZProtocol
{
	// operations of the chat socket (the code of a Photon operation request)
	public enum OperationCode : byte
	{
		OP_LOGIN = 1,
		OP_JOIN = 2,
		OP_SCHAT = 3,
		OP_LEVELUP = 4,
		OP_REQUESTARMY = 5,
		OP_JOINFORCE = 6,
		OP_GET_GLOBAL_CHATLOG = 7,
		OP_SENDGCHAT = 8,
		OP_SENDVGCHAT = 9,
		OP_GET_VOICE = 10,
		OP_SENDFCHAT = 11,
		OP_SENDPCHAT = 12,
		OP_SENDFNOTIFY = 13,
		OP_SC_CWMAP = 14,
		OP_CS_CWMAP = 15,
		OP_BATTLELOG_UTIF = 16,
		OP_BATTLELOG_WF = 17
	}
}

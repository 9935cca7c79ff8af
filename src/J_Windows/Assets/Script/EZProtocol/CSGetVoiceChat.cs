namespace EZProtocol
{
	public class CSGetVoiceChat
	{
		public string KeyMessageID;
	}
}

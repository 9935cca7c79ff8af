namespace EZProtocol
{
	public class SCGetVoiceChat
	{
		public string KeyMessageID;
		public byte[] KeyVoiceData;
	}
}

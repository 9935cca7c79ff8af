namespace EZProtocol
{
	public class CSGVChat : CSGChat
	{
		public byte[] voiceData;
	}
}

namespace EZProtocol
{
	public class SCChat
	{
		public string KeyMessage;
	}
}

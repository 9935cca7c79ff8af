namespace EZProtocol
{
	public class CSChat
	{
		public string KeyMessage;
	}
}

namespace EZProtocol
{
	public class SCNotify
	{
		public string KeyMessage;
	}
}

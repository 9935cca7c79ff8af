namespace EZProtocol
{
	public class SCRequestArmy
	{
		public string KeyMessage;
	}
}

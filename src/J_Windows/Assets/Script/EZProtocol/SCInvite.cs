namespace EZProtocol
{
	public class SCInvite
	{
		public string KeyOpName;
	}
}

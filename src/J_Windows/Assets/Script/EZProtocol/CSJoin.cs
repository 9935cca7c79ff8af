namespace EZProtocol
{
	public class CSJoin
	{
		public string KeyRoomID;
		public string KeyRoomName;
	}
}

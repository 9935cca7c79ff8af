namespace EZProtocol
{
	public class CSJoinForce
	{
		public int KeyForceID;
	}
}

namespace EZProtocol
{
	public class CSRequestArmy
	{
		public short KeyCurSpace;
		public short KeyMaxSpace;
	}
}

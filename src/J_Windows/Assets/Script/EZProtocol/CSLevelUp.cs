namespace EZProtocol
{
	public class CSLevelUp
	{
		public int KeyExp;
	}
}

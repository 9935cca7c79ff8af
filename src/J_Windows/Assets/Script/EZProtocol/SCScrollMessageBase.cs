namespace EZProtocol
{
	// a message of the marquee
	public class SCScrollMessageBase
	{
		public int type;
	}
}

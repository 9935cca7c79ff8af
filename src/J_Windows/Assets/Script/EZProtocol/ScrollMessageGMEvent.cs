namespace EZProtocol
{
	public class ScrollMessageGMEvent : SCScrollMessageBase
	{
		public string gmMessage;
	}
}

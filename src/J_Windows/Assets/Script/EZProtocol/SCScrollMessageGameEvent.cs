namespace EZProtocol
{
	// type 10 an item dropped, 12 an item enhanced
	public class SCScrollMessageGameEvent : SCScrollMessageBase
	{
		public string nickName;
		public string itemCode;
		public int itemLevel;
	}
}

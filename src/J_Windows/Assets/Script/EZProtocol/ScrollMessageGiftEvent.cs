namespace EZProtocol
{
	// type 13 an item from a gift
	public class ScrollMessageGiftEvent : SCScrollMessageBase
	{
		public string nickName;
		public string itemCode;
		public string giftCode;
	}
}

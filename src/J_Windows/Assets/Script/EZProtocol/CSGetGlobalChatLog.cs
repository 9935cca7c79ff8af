namespace EZProtocol
{
	public class CSGetGlobalChatLog
	{
	}
}

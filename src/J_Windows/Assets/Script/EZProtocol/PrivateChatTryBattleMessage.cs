namespace EZProtocol
{
	// a friendly battle shared privately; z_player_exp holds the replay's version
	public class PrivateChatTryBattleMessage : PrivateChatMessage
	{
		public int starNumber;
		public int battleResulte;
		public string battleID;
	}
}

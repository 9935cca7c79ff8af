namespace EZProtocol
{
	// e_op_type of the notices; 1-4 a member's new job, 10 joined, 11 left, 12 kicked (MsgUnion)
	public enum NotifyOpType
	{
		NotifyOpType_LevelUp = 20,
		NotifyOpType_GuildRetask = 101,
		NotifyOpType_GuildLevelup = 102,
		NoitfyOpType_PrivateChat = 200
	}
}

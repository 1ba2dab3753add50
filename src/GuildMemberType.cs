/// <summary>
/// A player's place in a guild, as the server's member_type.
/// </summary>
public enum GuildMemberType
{
	None = 0,
	Leader = 1,
	SubLeader = 2,
	Member = 3
}

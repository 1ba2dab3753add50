/// <summary>
/// How a guild takes new members (a guild's join_type); All is the search filter for any type.
/// </summary>
public enum GuildJoinType
{
	All = 0,
	Anyone = 1,
	NeedConfirm = 2,
	Blocked = 3,
}

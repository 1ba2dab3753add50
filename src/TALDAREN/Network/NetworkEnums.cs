/*
 * Server error codes and an HTTP method enum for the network layer.
 */
namespace TALDAREN.Network
{
    /// <summary>
    /// NONE is zero and the default; ERROR_UNKNOWN is the only negative code. The rest are grouped
    /// by range: 10xx system and parameter errors, 11xx user, 12xx helper, 13xx command, 14xx room,
    /// 15xx matching, 16xx guild, 17xx platform, and 90xx.
    /// </summary>
    public enum ApiErrorCode
    {
        NONE = 0,
        ERROR_UNKNOWN = -1,
        ERROR_SYSTEM = 1000,
        ERROR_PARAM_MISSING = 1001,
        ERROR_PARAM_INVALID = 1002,
        ERROR_PARAM_TYPE = 1003,
        ERROR_DATA_NOT_FOUND = 1004,
        ERROR_VERSION_INFO_NOT_EXISTS = 1005,
        ERROR_REQUEST_RETRY = 1006,
        /// <summary>
        /// The 90xx block is declared before the 11xx codes. Enum.GetValues sorts by unsigned
        /// value, so it lists the 11xx codes first, then the 90xx block, and ERROR_UNKNOWN (-1,
        /// 0xFFFFFFFF) last.
        /// </summary>
        ERROR_PROTO_VER_NOT_MATCH = 9001,
        ERROR_MAINTENANCE = 9011,
        ERROR_BANNED = 9021,
        ERROR_RESTRICTED = 9022,
        ERROR_LOGIN_BY_OTHER = 9031,
        ERROR_CANT_CONTINUE_PLAY = 9041,
        ERROR_USER_LOGIN_NOT_EQUAL_PASSPHRASE = 1101,
        ERROR_USER_CREATE_NAME_LENGTH_OVER = 1102,
        ERROR_USER_CREATE_NAME_IS_BANNED = 1103,
        ERROR_USER_NAME_CENSOR = 1104,
        ERROR_USER_KANTAN_ID_REGISTER = 1105,
        ERROR_USER_NOT_FOUND = 1106,
        ERROR_MST_HELPER_NOT_AVAILABLE = 1201,
        ERROR_COMMAND_NOT_FOUND = 1301,
        ERROR_COMMAND_INCONSISTENCY = 1302,
        ERROR_USER_IS_ALREADY_IN_BATTLE_STARTED_ROOM = 1401,
        ERROR_ROOM_IS_NOT_FOUND = 1402,
        ERROR_ROOM_IS_NOT_JOINABLE = 1403,
        ERROR_ROOM_IS_CLOSED = 1404,
        ERROR_MATCHING_USER_IS_ATTACKED_NOW = 1501,
        ERROR_MATCHING_USER_IS_NOT_FOUND = 1502,
        ERROR_MATCHING_EXPIRED = 1503,
        ERROR_GUILD_ALREADY_MEMBER = 1601,
        ERROR_GUILD_NOT_EXIST = 1602,
        ERROR_GUILD_NOT_ACTIVE = 1603,
        ERROR_GUILD_MEMBER_NOT_FOUND = 1604,
        ERROR_USER_GUILD_NOT_FOUND = 1605,
        ERROR_GUILD_PORTAL_NOT_BUILD = 1606,
        ERROR_GUILD_NAME_NOT_UNIQUE = 1607,
        ERROR_GUILD_EXCEEDS_MAX_MEMBER = 1608,
        ERROR_GUILD_NOT_APPROVABLE = 1609,
        ERROR_GUILD_NOT_DENYABLE = 1610,
        ERROR_GUILD_NOT_LEADER = 1611,
        ERROR_USER_PLATFORM_ALREADY_REGIST = 1701,
        ERROR_USER_PLATFORM_MIGRATION_CODE_NOT_FOUND = 1702,
        ERROR_USER_PLATFORM_MIGRATION_CODE_EXPIRED = 1703,
        ERROR_USER_PLATFORM_IDENTICALNESS = 1704,
        ERROR_USER_PLATFORM_DIFFERENCE = 1705
    }

    public enum HttpMethod
    {
        /// <summary>
        /// GET is zero, the default for an unset method.
        /// </summary>
        GET = 0,
        POST = 1,
        HEAD = 2
    }
}

/*
 * Error codes identified by int value, so a raw code casts directly to its member; a code that
 * isn't listed still casts, but it yields an unnamed value rather than UNKNOWN_ERROR.
 */
namespace Zenletia.Support
{
    public enum ApiErrorType : int
    {
        None = 0,
        /// <summary>
        /// Game codes occupy the 900s, and the numbering has gaps, for example nothing lies between
        /// 937 and 942.
        /// </summary>
        GENERAL_ERROR = 900,    
        PARAMETER_TYPE_MISMATCH = 901,
        PARAMETER_MISSED = 902,
        PARAMETER_VALIDATION_FAILED = 903,
        REQUEST_HEADER_MISSED = 904,
        INVALID_SESSIONKEY = 905,
        SESSION_EXPIRED = 906,
        LACK_OF_COUPON = 907,
        LACK_OF_HEART = 908,
        LACK_OF_DIAMOND = 909,
        LACK_OF_COIN = 910,
        LACK_OF_ITEM = 911,
        UNAVAILABLE_WORLD = 912,
        UNAVAILABLE_STAGE = 913,
        NO_SUCH_GAMEKEY_EXISTS = 914,
        GAMEKEY_EXPIRED = 915,
        INVALID_GAMEKEY = 916,
        PARAMETER_CHECKSUM_FAILED = 917,
        EXCEED_POST_LIMIT = 918,
        EXCEED_HEART_LIMIT = 919,
        NO_SUCH_POST = 920,
        PET_ALREADY_MAX_LEVEL = 921,
        NO_SUCH_PRODUCT = 922,
        NO_SUCH_USER = 923,
        EXCEED_MAX_HINT_ITEM = 924,
        ALREADY_MAX_HEART = 925,
        ALREADY_PURCHASED = 926,
        ALREADY_REGISTERED_USER = 927,
        ALREADY_INVITED_USER = 928,
        INVALID_DISCOUNT_RATE = 929,
        INVALID_BONUS_RATE = 930,
        LINE_COIN_ERROR = 931,
        ALL_PETS_COLLECTED = 932,
        SELF_INVITE_NOT_ALLOWED = 933,
        NO_LIMITED_SALE_EXISTS = 934,
        HEART_FREE_PASS_WORKING = 935,
        EVENT_NOT_AVAILABLE = 936,
        NEED_UPDATE = 937,
        UNDER_MAINTENANCE = 942,
        PAYMENT_INVALID_TOKEN = 970,
        WITHDRAWAL_DEFERRED = 976,
        PAYMENT_ALREADY_CHARGED = 978,
		/// <summary>
		/// 968 is declared out of numeric order; members are matched by value, so declaration order
		/// doesn't matter here.
		/// </summary>
		PAYMENT_RECEIPT_HASH_DUPLICATED = 968,
		INVALID_GATE_OPEN_CONDITION = 983,
		COIN_WORLD_NOT_AVAILABLE = 984,
		GATE_OPEN_TIME_EXPIRED = 994,
        EXCEED_FREE_GACHA_LIMIT = 996,
        /// <summary>
        /// Codes prefixed LINE_API_ sit mostly at 25100 and above, but two of them use 412 and 401,
        /// well below the 900 block.
        /// </summary>
        LINE_API_INVALID_APPID1 = 25100,
        LINE_API_ACCESS_TOKEN_EXPIRED1 = 26000,
        LINE_API_ACCESS_TOKEN_EXPIRED2 = 412,
        LINE_API_ACCESS_TOKEN_EXPIRED3 = 401,
        LINE_API_INVALID_TOKEN = 26100,
        LINE_API_NO_SUCH_APPID = 30010,
        LINE_API_PARAMETER_MISSED = 30011,
        LINE_API_NO_SUCH_RANKING_FACTOR = 30012,
        LINE_API_LOWER_SCORE = 30013,
        LINE_API_RANKING_SERVER_ERROR = 30014,
        LINE_API_RANKING_FACTOR_DUPLICATED = 30015,
        LINE_API_INVALID_MID = 30016,
        LINE_API_ACCESS_TOKEN = 30017,
        LINE_API_INVALID_APPID2 = 30018,
        LINE_API_TID_LENGTH_ERROR = 30019,
        LINE_API_COUNTRY_CODE_LENGTH_ERROR = 30020,
        LINE_API_ACCEPT_LANGUAGE_LENGTH_ERROR = 30021,
        LINE_API_OVERSIZED_FACTOR = 30023,
        LINE_API_LOWER_OR_HIGHER_SCORE = 30027,
        LINE_API_RESET_TIME_GET_FAIL = 30029,
        LINE_API_CACHE_TIMEOUT1 = 30030,
        LINE_API_CACHE_TIMEOUT2 = 30031,
        LINE_API_CACHE_TIMEOUT3 = 30032,
        LINE_API_CACHE_TIMEOUT4 = 30033,
        LINE_API_CACHE_TIMEOUT5 = 30034,
        LINE_API_RANGKING_SERVER_UNAVAILABLE = 30035,
        LINE_API_CHANNEL_ERROR1 = 30036,
        LINE_API_CHANNEL_ERROR2 = 30037,
        LINE_API_NOT_SUPPORT_TOP_RANKING = 30040,
        LINE_API_NOT_SUPPORTED_API = 32000,
        LINE_API_GENERAL_ERROR = 39999,
        /// <summary>
        /// This is the only negative code in the enum.
        /// </summary>
        BLOCKED_KAKAO_MESSAGE_USER = -2222,
        /// <summary>
        /// int.MaxValue is above every other member, so it can't collide with any listed code.
        /// </summary>
        UNKNOWN_ERROR = int.MaxValue
    }

}

namespace Zenletia.Model
{
    /// <summary>
    /// BANNER_NOTICE is 0, so an unset value means that popup rather than no popup; there is no
    /// NONE member.
    /// </summary>
    public enum WorldPopupType
    {
        BANNER_NOTICE = 0,                  // 미니 공지 팝업 
        FULL_NOTICE = 1,                    // 풀 공지 팝업 
        CONTINUOUS_LOGIN = 2,               // 연속 출석 팝업 
        CUMULATIVE_LOGIN = 3,               // 누적 출석 팝업 
        LIMITED_SHOP = 4,                   // 기간 한정 상품 팝업 
        CHEERING_GIFT = 5,                  // 응원 선물 팝업 
        OPEN_GATE = 6,                      // 세계 문열기 팝업 
        STAGE_RANKING = 7,                  // 스테이지 랭킹 팝업 
        COMMON_REWARD_FULL_LAYER = 8,       // 공통 보상 풀 레이어 팝업 
        SETTING = 9,                        // 세팅 팝업 
        LASTWEEK_BATTLE_RANKING = 10,       // 지난 주 PvP 랭킹 팝업 
        NEWBIE_CUMULATIVE_LOGIN = 11,       // 신규 유저 누적 출석 팝업 
        COMEBACK_REQUEST = 12,              // 복귀 유저 요청 팝업
        COMEBACK_REWARD = 13,               // 복귀 유저 보상 팝업
        GIFT_POPUP = 14,                    // 친구들에게 받은 선물 (프로모션)
        POST_LAYER = 15,                    // 지금까지 받은 선물함(코코 선물함)
        WELCOME = 16,                       // 설문조사_환영팝업
        KAKAO_NOTICE = 17,                  // 카카오 공지 팝업
        VALRINOR_PROMOTION = 18,                // Valrinor 크로스 프로모션
        /// <summary>
        /// New popup kinds go after 19; existing numbers stay fixed.
        /// </summary>
        BUNGBUNG_TICKET = 19,                // 벙벙 월드로 갈 수 있는 티켓
    }
}

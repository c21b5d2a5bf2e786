namespace Valvador.Http {

    /// <summary>
    /// NotFinished is 0, the default value. OK = 2 leaves 1 unused, and the rest follow: Redirected
    /// 3, ClientError 4, ServerError 5, Aborted 6, TimedOut 7, Exception 8.
    /// </summary>
    public enum HttpResultStates : ushort {
        
        /// <summary>
        /// 완료가 되지 않았거나 Exception발생시 Error로 부터 결과를 판단할 수 없음
        /// </summary>
        NotFinished,

        /// <summary>
        /// HTTP Status Code 200
        /// 서버에 정상적으로 요청.
        /// </summary>
        OK = 2,
        
        /// <summary>
        /// HTTP Status Code 300
        /// 서버측 다른 URI로 다시 요청.
        /// 기본 옵션으로는 활성화 되어있지 않음
        /// </summary>
        Redirected,
        
        /// <summary>
        /// HTTP Status Code 400
        /// 클라이언트측 문제.
        /// 
        /// 사용 예)
        /// - 오프라인
        /// - 권한/인증 문제(AccessToken 만료 등)
        /// </summary>
        ClientError,
        
        /// <summary>
        /// HTTP Status Code 500
        /// 서버측 문제.
        /// </summary>
        ServerError,
        
        /// <summary>
        /// aborted 호출
        /// </summary>
        Aborted,
        
        /// <summary>
        /// timed out
        /// (base의 타임아웃 설정은 유효하지 않으며, RetryOption.retryWhenTimedOut=true 일시만
        /// RetryOption에 설정한 timeout 이 유효)
        /// </summary>
        TimedOut,
        
        /// <summary>
        /// Exception 발생
        /// </summary>
        Exception
    }
}

/*
 * Holds static switches for the HTTP layer and tracks network reachability with a sequence counter
 * that grows whenever the tracked state is reset or changes. OnUpdate polls Unity's reachability
 * and bumps the counter only on a real change, while OnApplicationPause, OnTimedOut and the public
 * UpdateInternetReachability bump it every time. The nested classes group feature flags, and two
 * static constructors push settings into HTTPManager the first time their class is used.
 */
using LitJson;
using UnityEngine;
using BestHTTP.Extensions;
using BestHTTP.WebSocket.Frames;
using BestHTTP.Forms;
using BestHTTP.PlatformSupport.Memory;

namespace BestHTTP
{
    public static class ValvadorExtension
    {
        /// <summary>
        /// A saved copy that differs from this value shows that at least one reset or change
        /// happened since it was taken, even if the state reads the same now.
        /// </summary>
        public static long InternetReachabilitySeq { get; private set; }
        public static NetworkReachability InternetReachability { get; private set; }
        
        // 헤더를 별도 버퍼에 기록해두었다가, 한번의 Send호출로 전송
        public static bool BufferedHeaderWriter = true;
        
        // 송신: TCP_NODELAY
        public static bool TcpNoDelay = false;
        
        // FixedSslStream: SendByte, RecvByte 캐싱
        public static bool FixedSslStream = true;
        
        // Streaming 옵션 체크
        public static bool StreamingCallback = true;
        
        /// <summary>
        /// Runs once, on first use of this class, so the limit of 8 connections per server is
        /// applied only after some member here is touched.
        /// </summary>
        static ValvadorExtension()
        {
            InternetReachabilitySeq = 0;
            InternetReachability = NetworkReachability.NotReachable;
            HTTPManager.MaxConnectionPerServer = 8;
        }
        
        public static void OnUpdate()
        {
            UpdateInternetReachability(Application.internetReachability);
        }
        
        public static void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // Pausing forces NotReachable and a new sequence even when the state was already
                // NotReachable, so any sequence saved before the pause no longer matches.
                InternetReachabilitySeq += 1;
                InternetReachability = NetworkReachability.NotReachable;
            }
            else
            {
                UpdateInternetReachability();
            }
        }
        
        public static void OnTimedOut()
        {
            UpdateInternetReachability();
        }
        
        public static void UpdateInternetReachability()
        {
            // Unlike the private overload, this always bumps the counter, so a timeout while the
            // state is unchanged still yields a new sequence.
            InternetReachabilitySeq += 1;
            InternetReachability = Application.internetReachability;
            
            Debug.Log("InternetReachability changed : " + InternetReachability);
        }
        
        private static void UpdateInternetReachability(NetworkReachability reachability)
        {
            if (reachability != InternetReachability)
            {
                InternetReachability = reachability;
                InternetReachabilitySeq += 1;
            }
        }
        
        public static class Caching
        {
            // library.upm: UnityWebRequest.GetHash()는 탈옥을 체크 - 성능저하
            public static bool DisableLibraryFile = true;
            
            // SafeMethodOnly: Method Get 체크
            public static bool SafeMethodOnly = true;
            
            // using LastModifiedDate so skip existence check
            public static bool SkipExistenceCheck = true;
            
            // CheckCacheHeader: NoCache 체크
            public static bool CheckCacheHeader = true;
            
            /// <summary>
            /// Applies only when a member of Caching is first accessed, and from then on the cache
            /// root is Unity's temporary cache path.
            /// </summary>
            static Caching()
            {
                HTTPManager.RootCacheFolderProvider = () => Application.temporaryCachePath;
            }
        }
        
        public static class KeepAlive
        {
            public static bool DisableIfWifi = false;
            public static bool CheckInternetReachabilitySeq = true;
        }
        
        public static class WebSocket
        {
            // WebSocketResponse.Read()에서 ReadyState가 WebSocketStates.Open이 아닌 경우, 수신버퍼에 누적된 데이터 처리
            public static bool FixReceive = true;
            
            // 서버 측에서 Close 메시지를 송신하더라도 클라이언트가 마지막 프레임을 수신 후 즉시 ReadyState를 갱신할 수 없음
            public static bool FixClose = true;
        }
    }
}

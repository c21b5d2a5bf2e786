using System;
using UnityEngine;

namespace Valrinor.SDK.IDP
{
    /// <summary>
    /// 각각의 프로바이더는 IDProvider 인터페이스를 상속 받아야 한다.
    /// </summary>
    internal interface IDProvider
    {
        /// <summary>
        /// 액세스 토큰
        /// </summary>
        string accessToken { get; }

        /// <summary>
        /// 유저 아이디
        /// </summary>
        string userId { get; }

        /// <summary>
        /// 로그인 상태 (인증된 사용자)
        /// </summary>
        bool isAuthorized { get; }

        /// <summary>
        /// 초기화 메서드(필요 없는 Identity 프로바이더는 사용하지 않음)
        /// </summary>
        /// <param name="callback">성공여부</param>
        void Initialize(Action<bool> callback);

        /// <summary>
        /// 로그인 메서드
        /// </summary>
        /// <param name="callback">성공여부</param>
        void Login(Action<bool> callback);

        /// <summary>
        /// 로그아웃 메서드
        /// </summary>
        /// <param name="callback">성공여부</param>
        void Logout(Action<bool> callback);

        /// <summary>
        /// 앱 등록 해제 메서드 로그아웃 아님.
        /// </summary>
        /// <param name="callback">성공여부</param>
        void Unregister(Action<bool> callback);

        /// <summary>
        /// 사용자 정보 갱신 메서드
        /// </summary>
        /// <param name="callback">성공여부</param>
        void Refresh(Action<bool> callback);
    }
}

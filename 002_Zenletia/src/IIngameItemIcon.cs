using System;
using Zenletia.Model;

/// <summary>
/// Ready and Go match IAdditionalTimeItem's signatures, and Initialize also takes an onComplete
/// callback.
/// </summary>
public interface IIngameItemIcon {

    /// <summary>
    /// 객체 초기화...
    /// </summary>
    /// <param name="itemType">아이템 종류</param>
    /// <param name="onComplete">준비 시퀀스 끝난다음 놀러...??</param>
    /// <returns>자기 자신을 돌려줌 어레이...</returns>
    IIngameItemIcon Initialize(GoodsType itemType, Action onComplete = null);

    // 게임 시작시 클라이언트측 준비
    void Ready(bool first);

    // 초기 준비가 끝난 다음에 항상 호출 됨
    void Go();

    // 리포지션 입력
    void Reposition(int idx, int count);
}

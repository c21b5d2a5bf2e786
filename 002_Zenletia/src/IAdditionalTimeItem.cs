using Zenletia.Model;

public interface IAdditionalTimeItem {

    /// <summary>
    /// Returns an IAdditionalTimeItem, so creation and Initialize can be written as one expression.
    /// </summary>
    IAdditionalTimeItem Initialize();

    // 추가되는 시간을 보여 줄 라벨 이름
    string TimeName {
        get;
    }

    // 게임 시작시 클라이언트측 준비
    void Ready(bool first);

    // 초기 준비가 끝난 다음에 항상 호출 됨
    void Go();

    // 잠시 멈춤
    void Pause();

    // 남은 시간(초단위) 보여주기
    void Tick(int remains);

    /// <summary>
    /// 나 사용한 대가로 리턴하는 에이전트 아이템 타입 
    /// </summary>
    GoodsType ItemType { get; }
}

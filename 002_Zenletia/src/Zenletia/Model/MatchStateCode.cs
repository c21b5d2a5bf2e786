namespace Zenletia.Model { 
public enum MatchStateCode
{
	/// <summary>
	/// Implicit values from 0; inserting a state shifts every later number.
	/// </summary>
	EMPTY,
	WAITING_INVITEES,
	WAITING_MM,
	READY0,
	READY1,
	COUNTDOWN,
	PLAYING,
	END, // 결과 화면 보여주기
	WAITING_REMATCH, // 재도전 신청 중
	REMATCH,
	CLOSED, // UI 닫힘
	CANCELED,
	WAITING_REMATCH_PLAYERS,
}
}

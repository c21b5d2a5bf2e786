using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;

/////////////////////////////////////////////////////////////////
public class TreasurePieceResult
{
	public string treasureId;				// 보물 ID

	public int level = 0;					// 보물 레벨
	public int nextLevel = 0;				// 다음 레벨

	public int piece = 0;					// 보물 조각 수
	public int nextRemainPiece = 0;			// 다음 조각 수

	//----
	public int oldLevelMaxPiece = 0;		// 이전 레벨까지의 조각 수 
	public int gainPieceCount = 0;			// 획득 조각 수

	//----
	public bool levelUpgrade = false;		// 레벨업

	//----
	public bool openTreasureBox = false;	// 보물 상자 열림

	//---- 조각 이벤트시 획득 가능한 조각 수
	public Goods rewardGood = null;			// 재화
	public FriendModel rewardFriend = null;	// 캐릭터

	//----
	public TreasureBoxType boxType;			// 보물 상자 종류
	/// <summary>
	/// One of the three chest sprite names shown, matching boxType.
	/// </summary>
	public string type;						// 보물 타일 ("spTreasureChest_G" / "spTreasureChest_S" / "spTreasureChest_B")
	
	//----
	public bool resultDisplayed = false;	// 결과가 화면에 그려졌는지 여부
}

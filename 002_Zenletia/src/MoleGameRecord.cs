/*
 * Accumulates one mole-game session's statistics: timing, score and penalty, collected coins, star
 * reward flags and per-type counts of moles that appeared, were hit or popped up as fakes. The Add
 * methods fold all the bomb types, CON_HELMET included, into one bomb bucket and ignore types they
 * do not list.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

//두더지게임 이력 
public class MoleGameRecord {

	// 게임 타이밍 데이터
	public float startTime;
	public float endTime;
	public long gameStartTime;

	// 플레이 결과
	public int score;
	public int paneltyScore;
	/// <summary>
	/// Digest of the last value stored through the coinCount setter; empty until the first set.
	/// </summary>
	private string integrityCoinCount;
	private int _coinCount;
	public int coinCount {
		get {
			return _coinCount;
		}
		// A write is accepted only when no digest exists yet or the current _coinCount still
		// hashes to the stored digest; otherwise the count is reset to 0. The digest is then
		// recomputed from whatever was stored, so later writes are accepted again. Example:
		// setting 3 stores the digest of "3"; if _coinCount becomes 9 without the setter, the next
		// set stores 0.
		set {
			if (string.IsNullOrEmpty(integrityCoinCount) || HashUtil.digest(_coinCount.ToString()) == integrityCoinCount){
				_coinCount = value;
			}else{
				_coinCount = 0;
			}
			integrityCoinCount = HashUtil.digest(_coinCount.ToString());
		}
	}
	public bool star2reward;
	public bool star3reward;

	/// <summary>
	/// Derived on every read, so it reflects endTime only once endTime has been assigned.
	/// </summary>
	public float playTime {
		get {
			return endTime - startTime;
		}
	}

	// 두더지 별 정보 취합  : 출힌횟수 / 클리어 횟수 / 위장 횟수
	// 출현횟수
	public int normalMoleAppear;
	public int fastMoleAppear;
	public int helmetMoleAppear;
    public int coinMoleAppear;
	public int bombMoleAppear;
    // 클리어횟수
    public int normalMoleClear;
    public int fastMoleClear;
    public int helmetMoleClear;
    public int coinMoleClear;
	public int bombMoleClear;
    /// <summary>
    /// Incremented by MoleHole.MissPanelty only when the mole's penalty is nonzero.
    /// </summary>
    public int bombMissCount;
    // 위장횟수 (FAKE상태)
    public int normalMoleFake;
    public int fastMoleFake;
    public int helmetMoleFake;
    public int coinMoleFake;
    public int bombMoleFake;
    // Add PaneltyScore
    public void AddPaneltyScore(int val){
        paneltyScore += val;
    }

    // 두더지 등장시 Count
    public void AddAppear(MoleType type){
        switch(type){
            case MoleType.NORMAL:
                normalMoleAppear++;
                break;
            case MoleType.FAST:	
                fastMoleAppear++;
                break;
            case MoleType.HELMET:	
                helmetMoleAppear++;
                break;
            case MoleType.COIN:	
                coinMoleAppear++;
                break;
            case MoleType.BOMB_NORMAL:
            case MoleType.BOMB_HELMET:
            case MoleType.BOMB_COIN:
            case MoleType.CON_HELMET:
                bombMoleAppear++;
                break;
            default:
                break;
        }
    }
    // 두더지 타격시 Count
    public void AddClear(MoleType type){
        switch(type){
            case MoleType.NORMAL:
                normalMoleClear++;
                break;
            case MoleType.FAST:	
                fastMoleClear++;
                break;
            case MoleType.HELMET:	
                helmetMoleClear++;
                break;
            case MoleType.COIN:	
                coinMoleClear++;
                break;
            case MoleType.BOMB_NORMAL:
            case MoleType.BOMB_HELMET:
            case MoleType.BOMB_COIN:
            case MoleType.CON_HELMET:
                bombMoleClear++;
                break;
            default:
                break;
        }
    }
    // 두더지가 FAKE로 AddCount
    public void AddFake(MoleType type){
        switch(type){
            case MoleType.NORMAL:
                normalMoleFake++;
                break;
            case MoleType.FAST:	
                fastMoleFake++;
                break;
            case MoleType.HELMET:	
                helmetMoleFake++;
                break;
            case MoleType.COIN:	
                coinMoleFake++;
                break;
            case MoleType.BOMB_NORMAL:
            case MoleType.BOMB_HELMET:
            case MoleType.BOMB_COIN:
            case MoleType.CON_HELMET:
                bombMoleFake++;
                break;
            default:
                break;
        }
    }
}

/*
 * Holds a stage's mole scores, spawn weights, bomb damage and star reward settings, and picks mole
 * types by weighted random draw.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;

public class MoleStageInfo {

	public int normalMoleScore;
	public int normalMoleRate;
	public int fastMoleScore;
	public int fastMoleRate;
	public int helmetMoleScore;
	public int helmetMoleRate;
	public int coinMoleScore;
	public int coinMoleRate;
	public int bombMoleScore;
	public int bombMoleRate;
	public int bombMoleDemage;
	public int star2RewardScore;
	public int star3RewardScore;
	public int star2BonusReward;
	public int star2BonusRewardAmount;
	public int star3BonusReward;
	public int star3BonusRewardAmount;

	/// <summary>
	/// Built on the first draw and never cleared, so later rate changes are not picked up.
	/// </summary>
	private List<MoleType> moleTypePool = new List<MoleType>();

	public MoleType GetNewMoleType() {

		// Each type is added rate times, and bombMoleRate is split into three equal whole parts.
		// Example: rates 50/20/10/10 with bomb 10 give 50+20+10+10+3+3+3 = 99 entries, so NORMAL
		// comes up about 50 in 99 draws.
		if (moleTypePool.Count < 1) {
			// 각 타입별 출현 비율
			for (int nNormalCount = 0; nNormalCount < normalMoleRate; nNormalCount++) {
				moleTypePool.Add (MoleType.NORMAL);
			}
			for (int nFastCount = 0; nFastCount < fastMoleRate; nFastCount++) {
				moleTypePool.Add (MoleType.FAST);
			}
			for (int nHelmentCount = 0; nHelmentCount < helmetMoleRate; nHelmentCount++) {
				moleTypePool.Add (MoleType.HELMET);
			}
			for (int nCoinCount = 0; nCoinCount < coinMoleRate; nCoinCount++) {
				moleTypePool.Add (MoleType.COIN);
			}
			for (int i = 0; i < Mathf.FloorToInt (bombMoleRate/3f); i++)
			{
				moleTypePool.Add(MoleType.BOMB_NORMAL);
			}
			for (int i = 0; i < Mathf.FloorToInt (bombMoleRate/3f); i++)
			{
				moleTypePool.Add(MoleType.BOMB_HELMET);
			}
			for (int i = 0; i < Mathf.FloorToInt (bombMoleRate/3f); i++)
			{
				moleTypePool.Add(MoleType.BOMB_COIN);
			}
		}
		// With all rates zero the pool stays empty, every call retries the build, and NORMAL is
		// returned.
		return (moleTypePool.Count > 0) ? moleTypePool [UnityEngine.Random.Range(0, moleTypePool.Count)] : MoleType.NORMAL;
	}

	public int GetScore(MoleType type) {
		switch (type) {
		case MoleType.NORMAL:
			return normalMoleScore;
		case MoleType.FAST:
			return fastMoleScore;
		case MoleType.HELMET:
			return helmetMoleScore;
		case MoleType.COIN:
			return coinMoleScore;
		case MoleType.BOMB_NORMAL:
			// A bomb's score is its damage made positive; CON_HELMET and any other unlisted type
			// fall through to 0.
			return Mathf.Abs (bombMoleDemage);
		case MoleType.BOMB_HELMET:
			return Mathf.Abs (bombMoleDemage);
		case MoleType.BOMB_COIN:
			return Mathf.Abs (bombMoleDemage);
		}
		// 발동하지 않아야 하는 점수 타입
		return 0;
	}
}

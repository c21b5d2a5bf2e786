/// <summary>
/// Holds one boss stage's settings: boss type and HP, base attack, skill strengths, and the reward
/// type and amount for each star grade.
/// </summary>
public class BossStageInfo
{
	public BossBackGround bossBackGround;
	public string bossType;
	public int bossHp;
	public int bossBasicAttack;
	public int bossBlind;
	public int bossBlinking;
	public int bossQuestion;
	public Zenletia.Model.GoodsType star1Reward;
	public int star1RewardAmount;
	public Zenletia.Model.GoodsType star2Reward;
	public int star2RewardAmount;
	public Zenletia.Model.GoodsType star3Reward;
	public int star3RewardAmount;
}

/// <summary>
/// Sixteen block skill kinds, from None at 0 through ConworldMakeGlow at 15; IBlock holds one as
/// Skill.
/// </summary>
public enum BlockSkillType {
    None,
    Hint,
    Hammer,
    Missile,
    Shuffle,
    TimeExpand,
    BonusCoin,
    BonusHeart,
    BonusScore,
    StunBoss,
    CreateBonusCoinBlock,
    CreateTimeExpandBlock,
    CreateBonusScoreBlock,
    ConworldWaterJet,
    ConworldReverse,
    ConworldMakeGlow
}

/// <summary>
/// Five boss skill kinds, from NONE at 0 through BOSS_SKILL_QUESTION at 4.
/// </summary>
public enum BossSkillType {
    NONE,
    BOSS_SKILL_SHUFFLE,
    BOSS_SKILL_BLIND,
    BOSS_SKILL_BLINK,
    BOSS_SKILL_QUESTION
}

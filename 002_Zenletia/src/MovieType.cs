/// <summary>
/// Intro and boss movies, each with a muted variant, numbered 0 to 3.
/// </summary>
public enum MovieType {
    INTRO,
    INTRO_MUTE,
    BOSS,
    BOSS_MUTE
}

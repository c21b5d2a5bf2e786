/// <summary>
/// Six mole hole states, from EMPTY at 0 through DEAD at 5.
/// </summary>
public enum MoleHoleStateType {
    EMPTY,
    POP,
    FAKE,
    EXPOSE,
    HIDE,
    DEAD
}

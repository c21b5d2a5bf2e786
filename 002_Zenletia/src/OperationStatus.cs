/// <summary>
/// Three progress states: NONE is 0, ING 1 and COMPLETE 2.
/// </summary>
public enum OperationStatus {
    NONE,
    ING,
    COMPLETE
}

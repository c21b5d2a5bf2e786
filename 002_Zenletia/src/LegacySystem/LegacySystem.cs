namespace LegacySystem {

    // .net 2.0 과 3.5서 threadStart, parameterizedThreadStart... 차이...
    // ThreadStart 명시적으로 선언해줘야 함
    public delegate void ThreadStart();
    /// <summary>
    /// These are separate delegate types from the System.Threading ones, so the two are not
    /// interchangeable even with matching signatures.
    /// </summary>
    public delegate void ParameterizedThreadStart(object target);
}

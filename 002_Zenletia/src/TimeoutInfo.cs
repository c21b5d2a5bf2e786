/// <summary>
/// Integer timeout and retry pair with no defaults, so both start at zero until assigned.
/// </summary>
public class TimeoutInfo
{
    public int timeout;

    public int retry;
}

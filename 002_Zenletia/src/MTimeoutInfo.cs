/*
 * Maps string keys to timeout and retry settings, and each new entry starts at a timeout of 6 with
 * 3 retries.
 */
using Zenletia.Model;
using System.Collections.Generic;

public class MTimeoutInfo
{
    public float timeout = 6f;
    public int retry = 3;
}

public class MTimeoutInfos
{
    public MTimeoutInfos()
    {
    }

    public Dictionary<string, MTimeoutInfo> values { get; set; }
}

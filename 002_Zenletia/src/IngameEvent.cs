/*
 * Names the in-game event kinds, from lifecycle events such as start, pause, clear and timeout to
 * block actions, and holds a map from each kind to a list of handlers that take one object
 * argument.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class IngameEvent
{
    private Dictionary<IngameEventType, List<Action<object>>> eventHandlers = new Dictionary<IngameEventType, List<Action<object>>>();

    public enum IngameEventType
    {
        Initialized,
        Start,
        Pause,
        Clear,
        Timeout,

        SelectBlock,
        MatchBlock,
        ComboBlock,

        CalculateBlocks,
    }

    public void SetEventHandler()
    {
    }

    public void AddEventHandler()
    {
    }

    public void ClearEventHandler()
    {
    }

    public void RemoveEventHandler()
    {
    }

    public void FireEvents(IngameEventType type, object args)
    {
    }
}

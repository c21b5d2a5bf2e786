/*
 * Broadcasts a SubscribeType event with an optional string to the ISubscribers in one static list
 * shared by the whole program. Add ignores duplicates, Call notifies in registration order and
 * skips null entries, and Reset drops all subscribers.
 */
using System.Collections.Generic;

public class Observer
{
    private static List<ISubscriber> _list = new List<ISubscriber>();

    public static void Add(ISubscriber subscriber)
    {
        if (_list.Contains(subscriber))
        {
            return;
        }

        _list.Add(subscriber);
    }

    public static void Remove(ISubscriber subscriber)
    {
        if (!_list.Contains(subscriber))
        {
            return;
        }

        _list.Remove(subscriber);
    }

    public static void Call(SubscribeType type, string value = null)
    {
        for (int i = 0; i < _list.Count; ++i)
        {
            if (_list[i] == null)
            {
                continue;
            }

            _list[i].Subscribe(type, value);
        }
    }

    public static void Reset()
    {
        _list.Clear();
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// Global message board: listeners register a handler under a message name and Broadcast calls
/// every handler of that name with the message.
/// </summary>
public static class Messenger
{
    #region Members

    private static readonly Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();

    #endregion

    #region Methods

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        Delegate current;
        _eventTable.TryGetValue(eventType, out current);
        // Combine throws when the name already holds handlers of another message type.
        _eventTable[eventType] = Delegate.Combine(current, handler);
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        Delegate current;
        if (!_eventTable.TryGetValue(eventType, out current))
        {
            return;
        }

        current = Delegate.Remove(current, handler);
        if (current == null)
        {
            _eventTable.Remove(eventType);
        }
        else
        {
            _eventTable[eventType] = current;
        }
    }

    /// <summary>
    /// Delegates never change once made, so the handlers called are the ones registered when the
    /// broadcast began. A handler may add or remove listeners while it runs.
    /// </summary>
    public static void Broadcast<T>(string eventType, T arg)
    {
        Delegate current;
        if (_eventTable.TryGetValue(eventType, out current))
        {
            ((Action<T>)current)(arg);
        }
    }

    /// <summary>
    /// Drops every listener, e.g. before a scene change.
    /// </summary>
    public static void Cleanup()
    {
        _eventTable.Clear();
    }

    #endregion
}

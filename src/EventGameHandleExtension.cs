using System;
using System.Collections.Generic;
using UnityEngine;

public enum EventID
{
    CHANGE_ENVIRONMENT
}

/// <summary>
/// Static event hub keyed by EventID: a posted event reaches every callback registered for it.
/// </summary>
public static class EventGameHandleExtension
{
    private static readonly Dictionary<EventID, Action<Component, object>> listeners = new Dictionary<EventID, Action<Component, object>>();

    public static void RegisterListener(this Component listener, EventID id, Action<Component, object> callback)
    {
        listeners.TryGetValue(id, out var callbacks);
        listeners[id] = callbacks + callback;
    }

    public static void PostEvent(this Component sender, EventID id, object param = null)
    {
        if (listeners.TryGetValue(id, out var callbacks) && callbacks != null)
        {
            callbacks(sender, param);
        }
    }

    public static void UnRegistListener(EventID id, Action<Component, object> callback)
    {
        // A null callback (never registered) leaves the hub as it is.
        if (callback != null && listeners.TryGetValue(id, out var callbacks))
        {
            listeners[id] = callbacks - callback;
        }
    }
}

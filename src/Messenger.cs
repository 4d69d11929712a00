/*
 * Keeps one combined delegate per event name; dispatch casts it back to the Action shape it is
 * called with, so a name registered with other argument types dispatches to nothing.
 */
using System;
using System.Collections.Generic;

// Static events by name, with one or two arguments.
public static class Messenger
{
    private static readonly Dictionary<string, Delegate> _listeners = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T1, T2>(string eventType, Action<T1, T2> handler)
    {
        Add(eventType, handler);
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        Remove(eventType, handler);
    }

    public static void RemoveListener<T1, T2>(string eventType, Action<T1, T2> handler)
    {
        Remove(eventType, handler);
    }

    public static void DispatchEvent<T>(string eventType, T arg)
    {
        (Get(eventType) as Action<T>)?.Invoke(arg);
    }

    public static void DispatchEvent<T1, T2>(string eventType, T1 arg1, T2 arg2)
    {
        (Get(eventType) as Action<T1, T2>)?.Invoke(arg1, arg2);
    }

    private static Delegate Get(string eventType)
    {
        _listeners.TryGetValue(eventType, out var handlers);
        return handlers;
    }

    private static void Add(string eventType, Delegate handler)
    {
        // Delegate.Combine throws if a handler of another delegate type is added under a name
        // already in use.
        _listeners[eventType] = Delegate.Combine(Get(eventType), handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        // Removing the last handler leaves the name with a null entry, which dispatch treats as no
        // listeners.
        _listeners[eventType] = Delegate.Remove(Get(eventType), handler);
    }
}

// Stand-in for NGUI: EventDelegate (a callback; the event lists that widgets raise).
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    /// <summary>Calls the callback, unless the object it would be called on is destroyed.</summary>
    void Execute()
    {
        if (callback == null) return;
        var owner = callback.Target as Object;
        if (!ReferenceEquals(owner, null) && owner == null) return;
        callback();
    }

    /// <summary>Adds the callback unless the list already holds it; returns the list's entry.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (var d in list)
            if (d != null && d.callback != null && d.callback.Equals(callback)) return d;
        var added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    /// <summary>Runs every delegate of the list; one added or removed meanwhile takes effect next time.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray())
            if (d != null) d.Execute();
    }
}

/// <summary>
/// An event list that belongs to one component. The engine stand-in's Instantiate copies a component's fields
/// as they are, so a copy would share the original's list; the copy takes its own (with the same entries) on first use.
/// </summary>
sealed class OwnedEventList
{
    readonly object owner;
    internal readonly List<EventDelegate> list;

    OwnedEventList(object owner, List<EventDelegate> list)
    {
        this.owner = owner;
        this.list = list;
    }

    internal static List<EventDelegate> Get(Component owner, ref OwnedEventList field)
    {
        if (field == null) field = new OwnedEventList(owner, new List<EventDelegate>());
        else if (!ReferenceEquals(field.owner, owner)) field = new OwnedEventList(owner, new List<EventDelegate>(field.list));
        return field.list;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide events: a behaviour binds callbacks to an event and Trigger calls them with its
/// argument. Bindings of destroyed owners are dropped when met.
/// </summary>
public class EventManager : Singleton<EventManager>
{
    private class Binding
    {
        public GameEvent Event;
        public MonoBehaviour Owner;
        public Action<object> Callback;
    }

    private List<Binding> m_Bindings = new List<Binding>();

    public void Bind(GameEvent gameEvent, MonoBehaviour owner, Action<object> callback)
    {
        Binding binding = new Binding();
        binding.Event = gameEvent;
        binding.Owner = owner;
        binding.Callback = callback;
        m_Bindings.Add(binding);
    }

    // Drops every binding of the owner, repeated ones included.
    public void Unbind(MonoBehaviour owner)
    {
        m_Bindings.RemoveAll(b => ReferenceEquals(b.Owner, owner));
    }

    public void Trigger(GameEvent gameEvent, object param = null)
    {
        // A callback may bind or unbind, so the list is walked as it was when the event came.
        foreach (Binding binding in m_Bindings.ToArray())
        {
            if (binding.Event != gameEvent || !m_Bindings.Contains(binding))
                continue;

            if (!binding.Owner)
            {
                m_Bindings.Remove(binding);
                continue;
            }

            binding.Callback(param);
        }
    }
}

/*
 * Two dictionaries that serialize themselves through ISerializable: StateContext maps names to
 * arbitrary values, and GameState maps names to StateContext objects. Each pair is written as a
 * named entry and read back by enumerating those entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable()]
public class StateContext : Dictionary<string, object>, ISerializable
{
    public StateContext()
        : base()
    {
    }

    public StateContext(SerializationInfo info, StreamingContext ctx)
        : base()
    {
        // Any exception while restoring is swallowed, leaving the entries read so far.
        try
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                this[entry.Name] = entry.Value;
            }
        }
        catch (Exception e)
        {
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext ctx)
    {
        foreach (KeyValuePair<string, object> state in this)
        {
            // Each value must itself be serializable by the formatter in use, or serialization
            // fails.
            info.AddValue(state.Key, state.Value);
        }
    }
}

[Serializable()]
public class GameState : Dictionary<string, StateContext>, ISerializable
{
    public GameState()
        : base()
    {
    }

    public GameState(SerializationInfo info, StreamingContext ctx)
        : base()
    {
        try
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                // Each entry is read back typed as StateContext, so nested contexts are restored
                // through StateContext's own deserialization constructor.
                this[entry.Name] = (StateContext)info.GetValue(entry.Name, typeof(StateContext));
            }
        }
        catch (Exception e)
        {
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext ctx)
    {
        foreach (KeyValuePair<string, StateContext> holder in this)
        {
            info.AddValue(holder.Key, holder.Value, typeof(StateContext));
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One walkable spot of the level's graph. Level objects register on the field they stand on; a dead one that can't be
/// run through blocks walking across it. Fields are reachable when a walk from a field marked with makeReachable gets
/// there; a blocking field is reached but not crossed.
/// </summary>
public class Field : MonoBehaviour
{
    public Field[] m_Neighbors = new Field[0];
    public bool m_IsWater;
    public ObjectBase m_RestrictFor;

    private static bool s_ReachabilityChanged;

    private List<ObjectBase> m_Objects = new List<ObjectBase>();
    private List<Boat> m_Crossings = new List<Boat>();
    private List<Worker> m_LockedWorkers = new List<Worker>();
    private bool m_ReachSource;
    private bool m_Reachable;

    public Field[] Neighbors
    {
        get { return m_Neighbors; }
    }

    public bool IsWater
    {
        get { return m_IsWater; }
    }

    public ObjectBase RestrictFor
    {
        get { return m_RestrictFor; }
    }

    public bool IsReachable
    {
        get
        {
            if (s_ReachabilityChanged)
            {
                updateReachability();
            }
            return m_Reachable;
        }
    }

    public static Field FindNearest(Component component)
    {
        Field nearest = null;
        float best = 0f;
        Vector2 position = component.transform.position;
        foreach (Field field in FindObjectsOfType<Field>())
        {
            float distance = Vector2.Distance(position, field.transform.position);
            if (nearest == null || distance < best)
            {
                nearest = field;
                best = distance;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Something that decides blocking changed; reachability is worked out again before it is next read.
    /// </summary>
    public static void ReachabilityChanged()
    {
        s_ReachabilityChanged = true;
    }

    private void Update()
    {
        if (s_ReachabilityChanged)
        {
            updateReachability();
        }
    }

    public Field getNeighbor(int index)
    {
        return m_Neighbors[index];
    }

    /// <summary>
    /// A walkable neighbour other than exclude, chosen at random; null when there is none.
    /// </summary>
    public Field getRandomNeighbor(Field exclude, CreatureBase creature)
    {
        List<Field> choices = new List<Field>();
        foreach (Field field in m_Neighbors)
        {
            if (field != exclude && field.RestrictFor == null && !field.isBlocking() && canStep(this, field, creature))
            {
                choices.Add(field);
            }
        }
        return choices.Count > 0 ? choices[Random.Range(0, choices.Count)] : null;
    }

    public bool isBlocking()
    {
        foreach (ObjectBase obj in m_Objects)
        {
            if (obj != null && obj.isDead() && !(obj is Obstacle && ((Obstacle)obj).isRunThrough()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether stepping here from the given field crosses water by a boat that is not there yet.
    /// </summary>
    public bool isWaterBlocking(Field from, CreatureBase creature)
    {
        if (creature != null && creature.CanTravelOnWater)
        {
            return false;
        }
        foreach (Boat boat in m_Crossings)
        {
            if ((boat.m_Dock == from && boat.m_Landing == this) || (boat.m_Landing == from && boat.m_Dock == this))
            {
                return !boat.isSpawned();
            }
        }
        return false;
    }

    /// <summary>
    /// Marks this field as a start of the reachable area (the van's door); reachability spreads from it.
    /// </summary>
    public void makeReachable(CreatureBase creature)
    {
        m_ReachSource = true;
        spreadReachability(creature);
    }

    public void setCoinFrenzyWorkerNeedsUnlocking(Worker worker)
    {
        m_LockedWorkers.Add(worker);
    }

    internal bool HasObject(ObjectBase obj)
    {
        return m_Objects.Contains(obj);
    }

    internal void AddObject(ObjectBase obj)
    {
        if (!m_Objects.Contains(obj))
        {
            m_Objects.Add(obj);
        }
        ReachabilityChanged();
    }

    public void RemoveObject(ObjectBase obj)
    {
        m_Objects.Remove(obj);
        ReachabilityChanged();
    }

    internal void AddCrossing(Boat boat)
    {
        if (!m_Crossings.Contains(boat))
        {
            m_Crossings.Add(boat);
        }
    }

    private static bool canStep(Field from, Field to, CreatureBase creature)
    {
        bool swims = creature != null && creature.CanTravelOnWater;
        return (!to.IsWater || swims) && !to.isWaterBlocking(from, creature);
    }

    private static void updateReachability()
    {
        s_ReachabilityChanged = false;
        Field[] fields = FindObjectsOfType<Field>();
        foreach (Field field in fields)
        {
            field.m_Reachable = false;
        }
        foreach (Field field in fields)
        {
            if (field.m_ReachSource)
            {
                field.spreadReachability(null);
            }
        }
    }

    /// <summary>
    /// Walks from this field over fields that can be stepped on; blocking fields are reached but not crossed. Workers
    /// waiting on a newly reached field join the level's workers.
    /// </summary>
    private void spreadReachability(CreatureBase creature)
    {
        Queue<Field> open = new Queue<Field>();
        HashSet<Field> seen = new HashSet<Field>();
        open.Enqueue(this);
        seen.Add(this);
        while (open.Count > 0)
        {
            Field field = open.Dequeue();
            field.m_Reachable = true;
            foreach (Worker worker in field.m_LockedWorkers)
            {
                ResourceManager.Instance.AddHumanResource(HumanResourceType.Worker, worker);
            }
            field.m_LockedWorkers.Clear();
            if (field.isBlocking() || (field != this && field.RestrictFor != null))
            {
                continue;
            }
            foreach (Field next in field.m_Neighbors)
            {
                if (next != null && !seen.Contains(next) && canStep(field, next, creature))
                {
                    seen.Add(next);
                    open.Enqueue(next);
                }
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes clicks. The objects under the mouse are those whose shown renderer's bounds hold the point (and whose collider,
/// if any, is on); a GUI element comes first, then the highest raycast priority, then the lowest on screen. On release
/// the first one gets the click: OnSortedMouseUpAsButton on a GUI element, OnSortedMouseUp on a level object (a
/// creature passes it to its obstacle).
/// </summary>
public class SortedRaycastManager : Singleton<SortedRaycastManager>
{
    private const int GUI_PRIORITY = int.MaxValue;

    private void Update()
    {
        if (!Input.GetMouseButtonUp(0))
        {
            return;
        }
        List<Component> hits = FindHits(Input.mousePosition);
        if (hits.Count == 0)
        {
            return;
        }
        Component first = hits[0];
        if (first is GuiBehavior)
        {
            ((GuiBehavior)first).OnSortedMouseUpAsButton();
            return;
        }
        Obstacle obstacle = first is CreatureBase ? first.GetComponentInChildren<Obstacle>() : first as Obstacle;
        if (obstacle != null)
        {
            obstacle.OnSortedMouseUp();
        }
    }

    /// <summary>
    /// Whether this frame's press or release is on go.
    /// </summary>
    public bool InteractWith(GameObject go)
    {
        if (go == null || !(Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)))
        {
            return false;
        }
        foreach (Component hit in FindHits(Input.mousePosition))
        {
            if (hit.gameObject == go)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The clickable objects at point, first to be clicked first.
    /// </summary>
    private List<Component> FindHits(Vector3 point)
    {
        List<Component> hits = new List<Component>();
        Dictionary<Component, int> priorities = new Dictionary<Component, int>();
        foreach (GuiBehavior gui in FindObjectsOfType<GuiBehavior>())
        {
            addHit(gui, GUI_PRIORITY, point, hits, priorities);
        }
        foreach (ObjectBase obj in FindObjectsOfType<ObjectBase>())
        {
            addHit(obj, obj.GetRaycastPriority(), point, hits, priorities);
        }
        foreach (CreatureBase creature in FindObjectsOfType<CreatureBase>())
        {
            addHit(creature, creature.GetRaycastPriority(), point, hits, priorities);
        }
        hits.Sort(delegate(Component a, Component b)
        {
            if (priorities[a] != priorities[b])
            {
                return priorities[b].CompareTo(priorities[a]);
            }
            return a.transform.position.y.CompareTo(b.transform.position.y);
        });
        return hits;
    }

    private static void addHit(Component c, int priority, Vector3 point, List<Component> hits, Dictionary<Component, int> priorities)
    {
        if (priority < 0 || c.renderer == null || !c.renderer.enabled
            || (c.collider2D != null && !c.collider2D.enabled))
        {
            return;
        }
        if (!Utils.Covers(c.renderer.bounds, point))
        {
            return;
        }
        hits.Add(c);
        priorities[c] = priority;
    }
}

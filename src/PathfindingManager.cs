/*
 * Finds a walking route between two fields for a creature with a best-first, A*-style search. Path
 * is an immutable chain of steps from the newest field back to the start, sharing earlier steps
 * between branches, and PriorityQueue returns the lowest score first, ties in insertion order.
 * FindPath grows paths from the start, skips fields that are restricted, blocking or impassable to
 * the creature, and returns the first path that reaches the destination, or null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class PathfindingManager : Singleton<PathfindingManager>
{
    #region Pathfinding Algorithm (A*)
    #region TempAStarHelpers

    public class Path : IEnumerable<Field>
    {
        // one node in a path.
        private Path(Field lastStep, Path previousSteps, float totalCost)
        {
            Head = lastStep;
            Tail = previousSteps;
            TotalCost = totalCost;
        }

        // create a path with one starting position
        public Path(Field start)
            : this(start, null, 0) { }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        public Field Head { get; private set; }
        public Path Tail { get; private set; }
        public float TotalCost { get; private set; }
                
        public Path AddStep(Field step, float stepCost)
        {
            // Cost accumulates: a path costing 3 extended by a step of 1.5 costs 4.5, and the
            // original path stays unchanged.
            return new Path(step, this, TotalCost + stepCost);
        }

        public IEnumerator<Field> GetEnumerator()
        {
            // Enumeration runs from the newest step back to the start, so a found path yields the
            // destination first.
            for (Path p = this; p != null; p = p.Tail)
                yield return p.Head;

            yield break;
        }
    }

    public class PriorityQueue<T, V>
    {
        private SortedDictionary<T, Queue<V>> _dict = new SortedDictionary<T, Queue<V>>();

        public void Enqueue(T priority, V value)
        {
            Queue<V> q;
            if (!_dict.TryGetValue(priority, out q))
            {
                q = new Queue<V>();
                _dict.Add(priority, q);
            }

            q.Enqueue(value);
        }

        public V Dequeue()
        {
            // First on an empty SortedDictionary throws, so callers check IsEmpty before
            // dequeuing.
            var kvp = _dict.First();

            V rtn = kvp.Value.Dequeue();

            if (kvp.Value.Count == 0)
            {
                _dict.Remove(kvp.Key);
            }

            return rtn;
        }

        public bool IsEmpty
        {
            get { return !_dict.Any(); }
        }
    }
    #endregion


    /// <summary>
    /// Searches for a path from a starting field to the destination field.
    /// There is a restriction to ones free of blocking items, such as plants or scenery.
    /// This method returns a new Path (or null if one is not found).
    /// </summary>
    public Path FindPath(Field start, Field destination, CreatureBase creature)
    {
    	Path path = null;
    	
        HashSet<Field> blockPositions = new HashSet<Field>();
        var nextToExplore = new PriorityQueue<double, Path>();
   		nextToExplore.Enqueue(0, new Path(start));
        while (!nextToExplore.IsEmpty)
        {
        	path = nextToExplore.Dequeue();
        	// blockPositions is both the set of expanded fields and the set of fields found
        	// impassable; a field can still be queued more than once before it is expanded.
        	blockPositions.Add(path.Head);
            	
            foreach (Field adjacentField in path.Head.Neighbors)
            {
                if (adjacentField.RestrictFor != null)
                {
                    // By precedence this reads (not start's and not destination's) or ActorCount
                    // equals 1, so a restricted field is passable only when it belongs to start or
                    // destination and that count is not 1.
                    if (adjacentField.RestrictFor.ParentField != start &&
                        adjacentField.RestrictFor.ParentField != destination ||
                        adjacentField.RestrictFor.ObjectLevelObject.Balance.ActorCount == 1)
                    {
                        blockPositions.Add(adjacentField);
                        continue;
                    }
                }

                if (blockPositions.Contains(adjacentField))
                    continue;

                // The destination is accepted before the water and blocking checks, so it is
                // reached even if those checks would reject it.
                if (adjacentField == destination)
                {
                    return path.AddStep(adjacentField,
                        Vector3.Distance(path.Head.transform.position, adjacentField.transform.position));
                }

                if (adjacentField.IsWater && !creature.CanTravelOnWater)
                {
                    blockPositions.Add(adjacentField);
                }
                else if (adjacentField.isBlocking() || (GameWorld.Instance.PiersPresent && adjacentField.isWaterBlocking(path.Head, creature)))
                {
                    blockPositions.Add(adjacentField);
                }
                else
                {
                    Path newPath = path.AddStep(adjacentField,
                        Vector3.Distance(path.Head.transform.position, adjacentField.transform.position));

    	            double remainingDistance = Vector3.Distance(path.Head.transform.position, destination.transform.position);
               		// The score doubles the cost so far and adds the straight distance from the
               		// current head, not the new field, to the destination; cost 4 with 3 remaining
               		// scores 11.
               		nextToExplore.Enqueue(newPath.TotalCost*2.0 + remainingDistance, newPath);
                }
            }
        }

        return null;
    }
    #endregion /* A* */
}

using System.Collections.Generic;

/// <summary>
/// Actions that were paid for but found too few free creatures wait here, in click order, until creatures come free.
/// </summary>
public class ChainManager : Singleton<ChainManager>
{
    private List<Obstacle> m_ChainList = new List<Obstacle>();

    public void AddToChainList(Obstacle obj)
    {
        if (!m_ChainList.Contains(obj))
        {
            m_ChainList.Add(obj);
        }
        obj.Chained = true;
    }

    /// <summary>
    /// A creature came free: starts the waiting actions that now find their creatures, oldest first, until one takes this
    /// creature. Returns whether the creature got a task.
    /// </summary>
    public bool startNextChainedTask(CreatureBase creature)
    {
        m_ChainList.RemoveAll(obj => obj == null);
        foreach (Obstacle obj in m_ChainList.ToArray())
        {
            if (!obj.startAction())
            {
                continue;
            }
            m_ChainList.Remove(obj);
            obj.Chained = false;
            if (obj.IsSent(creature))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Takes a waiting action out unstarted; its paid costs come back.
    /// </summary>
    public void RemoveFromChainList(ObjectBase obj)
    {
        Obstacle obstacle = obj as Obstacle;
        if (obstacle == null || !m_ChainList.Remove(obstacle))
        {
            return;
        }
        obstacle.Chained = false;
        obstacle.refundAction();
    }
}

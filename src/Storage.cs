/*
 * Runs a drop-off obstacle: creatures that arrive carrying something hand it over, and the others
 * get the base handling. The build icon shows while dead, hides after a finished action, and the
 * object is never damageable.
 */
using UnityEngine;

public class Storage : Obstacle
{
    public GameObject m_BuildIcon;

    override protected void Start()
    {
        base.Start();
        Utils.SetVisible(m_BuildIcon, isDead());
    }

    override public void OnCreatureArrived(CreatureBase creature)
    {
        if (creature.isCarrying()) {
            creature.OnStorageArrival();
        } else {
            base.OnCreatureArrived(creature);
        }
    }

    override protected void OnActionFinish()
    {
        base.OnActionFinish();
        Utils.SetVisible(m_BuildIcon, false);
    }

    override public bool IsDamageable()
    {
        return false;
    }
}

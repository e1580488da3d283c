/*
 * Runs a pump that is built like any obstacle while dead; once built, an arriving creature is
 * restarted on this pump's water spawner instead of doing normal work. Reserved is cleared at
 * start and whenever the spawner reports that a spawn ended.
 */
using UnityEngine;

public class Pump : Obstacle
{
    //<fields>
    public GameObject m_BuildIcon;
    private bool m_bIsReserved;
    private WaterSpawner m_WaterSpawner;
    //</fields>


    //<properties>
    public bool Reserved
    {
        get
        {
            return this.m_bIsReserved;
        }
        set
        {
            this.m_bIsReserved = value;
        }
    }
    //</properties>

    //<methods>
    protected override void Start()
    {
        base.Start();
        // The build icon shows only while the pump is dead, that is unbuilt.
        Utils.SetVisible(this.m_BuildIcon, this.isDead());
        this.m_WaterSpawner = GetComponent<WaterSpawner>();
        this.m_WaterSpawner.RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEnd);
        this.Reserved = false;
    }

    public override void OnCreatureArrived(CreatureBase creature)
    {
        if (!this.isDead())
        {
            // Creatures arriving at a built pump are handled as Waterguy instances.
            Waterguy waterguy = creature as Waterguy;
            waterguy.restartSpawn(this.m_WaterSpawner);
        }
        else
        {
            base.OnCreatureArrived(creature);
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        Utils.SetVisible(this.m_BuildIcon, false);
    }

    private void OnWaterSpawnEnd()
    {
        Reserved = false;
    }
    //</methods>


}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Worker that carries water: each object still owing water takes one unit on arrival. A built
/// pump fills it up; at home it refills from its home's water tank, and is stuck there meanwhile.
/// </summary>
public class Waterguy : Worker
{
    public int m_WaterCapacity = 3;
    public float m_RefillTime = 2.0f;

    private int m_Water;
    private bool m_RefillingAtHome;
    private WaterSpawner m_FillingAt;
    private List<WaterSpawner> m_KnownSpawners;

    protected override void Awake()
    {
        base.Awake();
        m_HumanResourceType = HumanResourceType.Waterguy;
        m_Water = m_WaterCapacity;
        m_KnownSpawners = new List<WaterSpawner>();
    }

    public int GetWater()
    {
        return m_Water;
    }

    public bool IsStuckHome()
    {
        return IsAtHome && m_RefillingAtHome;
    }

    /// <summary>
    /// Called by a built pump on arrival: starts its water run and fills up when the run ends.
    /// </summary>
    public void restartSpawn(WaterSpawner spawner)
    {
        if (!m_KnownSpawners.Contains(spawner)) {
            m_KnownSpawners.Add(spawner);
            spawner.RegisterOnWaterSpawnEndDelegate(() => OnWaterSpawnEnd(spawner));
        }
        m_FillingAt = spawner;
        StartWork("Pump");
        spawner.restartSpawn();
    }

    private void OnWaterSpawnEnd(WaterSpawner spawner)
    {
        if (m_FillingAt != spawner) {
            return;
        }
        m_FillingAt = null;
        m_Water = m_WaterCapacity;
        OnActionFinished(TargetObj);
    }

    /// <summary>
    /// Out of water, it goes to a free built pump, which stays reserved until its water run ends.
    /// </summary>
    public override void OnActionFinished(ObjectBase obj)
    {
        Pump pump = null;
        if (m_Water < 1 && !isCarrying()) {
            foreach (Pump candidate in FindObjectsOfType<Pump>()) {
                if (!candidate.isDead() && !candidate.Reserved) {
                    pump = candidate;
                    break;
                }
            }
        }
        if (pump == null) {
            base.OnActionFinished(obj);
            return;
        }
        EndAction();
        pump.Reserved = true;
        GoToAction(pump);
    }

    public override void OnArrival(Field field)
    {
        if (Busy && TargetObj != null && m_Water > 0 && TargetObj.getRemainingWaterCost() > 0) {
            m_Water--;
        }
        base.OnArrival(field);
        if (IsAtHome && m_Water < m_WaterCapacity && m_RegisteredWaterTank != null && !m_RefillingAtHome) {
            m_RefillingAtHome = true;
            Invoke("RefillAtHome", m_RefillTime);
        }
    }

    private void RefillAtHome()
    {
        m_RefillingAtHome = false;
        m_Water = m_WaterCapacity;
    }
}

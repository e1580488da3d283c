using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crow released by a CrowSpawner: flies to a damageable obstacle, sits on it and, unless it is a
/// no-steal crow, damages it after a while. A worker acting on its CrowFake chases it off; it then
/// flies out of view through one of its escape sections and goes back to the spawner's pool. Mini
/// crows only land where they appear and fly off again.
/// </summary>
public class Crow : ObstacleCreature
{
    private const float CROW_SIT_TIME = 8.0f;
    private const float CROW_MINI_SIT_TIME = 4.0f;
    private const float CROW_ESCAPE_MARGIN = 50.0f;

    private CrowSpawner m_Spawner;
    private bool m_CrowMini;
    private bool m_CrowNoSteal;
    // Sections 0 to 3: out of view to the left, right, top and bottom.
    private bool[] m_CrowEscapeSections;
    private bool m_IsAlive;
    private bool m_Escaping;
    private Obstacle m_AttackTarget;

    public bool CrowMini
    {
        set { m_CrowMini = value; }
    }

    public bool CrowNoSteal
    {
        set { m_CrowNoSteal = value; }
    }

    public bool[] CrowEscapeSections
    {
        set { m_CrowEscapeSections = value; }
    }

    public bool IsAlive
    {
        set { m_IsAlive = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        _sfx.SFX = "g_crow";
        _sfx.Interval = new Vector2(5.0f, 15.0f);
        Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (param) => OnLevelFinished());
    }

    public void SetSpawner(CrowSpawner spawner)
    {
        m_Spawner = spawner;
    }

    public void SwitchToAttackMode()
    {
        m_AttackMode = true;
        m_ActingRandomly = false;
    }

    /// <summary>
    /// Released from the pool: picks a target and flies there.
    /// </summary>
    public void ResetAttackCrow()
    {
        m_IsAlive = true;
        m_Escaping = false;
        IsAtHome = false;
        // It flies, so its fake holds no field, and it may be chased from now on.
        m_FakeObstacle.clearFieldLock();
        m_FakeObstacle.FakeDead = true;
        m_ParentField = Field.FindNearest(this);
        m_AttackTarget = m_AttackMode && !m_CrowMini ? FindAttackTarget() : null;
        Goto_simple(m_AttackTarget != null ? m_AttackTarget.ParentField : m_ParentField);
        setAnimation("Fly");
    }

    private Obstacle FindAttackTarget()
    {
        List<Obstacle> targets = new List<Obstacle>();
        foreach (Obstacle obstacle in FindObjectsOfType<Obstacle>()) {
            if (!(obstacle is ObstacleCreatureFake) && obstacle.ParentField != null && !obstacle.IsAttacked && obstacle.IsDamageable()) {
                targets.Add(obstacle);
            }
        }
        return targets.Count > 0 ? targets[Random.Range(0, targets.Count)] : null;
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);
        if (m_Escaping) {
            m_Escaping = false;
            m_IsAlive = false;
            m_Spawner.CrowKilled(this);
            return;
        }
        if (!m_IsAlive) {
            return;
        }
        if (m_AttackTarget != null && !m_AttackTarget.IsAttacked && m_AttackTarget.IsDamageable()) {
            m_AttackTarget.IsAttacked = true;
            m_AttackTarget.BeforeDamageMe();
            setAnimation("Peck");
            Invoke(m_CrowNoSteal ? "FlyAway" : "Steal", CROW_SIT_TIME);
        } else {
            m_AttackTarget = null;
            Invoke("FlyAway", m_CrowMini ? CROW_MINI_SIT_TIME : CROW_SIT_TIME);
        }
    }

    private void Steal()
    {
        if (m_AttackTarget != null && m_AttackTarget.IsDamageable()) {
            m_AttackTarget.DamageMe();
            Singleton<AudioManager>.Instance.PlayFX("g_crow_steal", transform);
        }
        FlyAway();
    }

    private void FlyAway()
    {
        // Nobody came for it: the queued chase is dropped.
        ReleaseFake();
        Escape();
    }

    /// <summary>
    /// Leaves its target and flies out of view through a random allowed section (all four when
    /// none is set).
    /// </summary>
    private void Escape()
    {
        if (!m_IsAlive || m_Escaping) {
            return;
        }
        CancelInvoke("Steal");
        CancelInvoke("FlyAway");
        if (m_AttackTarget != null) {
            m_AttackTarget.IsAttacked = false;
            m_AttackTarget = null;
        }
        m_Escaping = true;
        List<int> sections = new List<int>();
        for (int i = 0; i < 4; i++) {
            if (m_CrowEscapeSections != null && i < m_CrowEscapeSections.Length && m_CrowEscapeSections[i]) {
                sections.Add(i);
            }
        }
        int section = sections.Count > 0 ? sections[Random.Range(0, sections.Count)] : Random.Range(0, 4);

        Vector3 center = transform.position;
        float halfHeight = 500.0f;
        float halfWidth = 500.0f;
        if (Camera.main != null) {
            center = Camera.main.transform.position;
            halfHeight = Camera.main.orthographicSize;
            halfWidth = halfHeight * Camera.main.aspect;
        }
        float x = Random.Range(center.x - halfWidth, center.x + halfWidth);
        float y = Random.Range(center.y - halfHeight, center.y + halfHeight);
        if (section == 0) {
            x = center.x - halfWidth - CROW_ESCAPE_MARGIN;
        } else if (section == 1) {
            x = center.x + halfWidth + CROW_ESCAPE_MARGIN;
        } else if (section == 2) {
            y = center.y + halfHeight + CROW_ESCAPE_MARGIN;
        } else {
            y = center.y - halfHeight - CROW_ESCAPE_MARGIN;
        }
        setAnimation("Fly");
        StopMoving();
        m_TargetField = null;
        MoveTo(new Vector3(x, y, transform.position.z));
    }

    public override void OnFakeCreatureArrived(float workTime)
    {
        // Being chased: it won't steal any more, and flies off once the worker is done.
        CancelInvoke("Steal");
        CancelInvoke("FlyAway");
    }

    public override void OnFakeActionFinished()
    {
        base.OnFakeActionFinished();
        Escape();
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();
        if (m_IsAlive) {
            FlyAway();
        }
    }
}

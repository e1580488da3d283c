using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creature that is itself an obstacle: workers act on its ObstacleCreatureFake, which reports the
/// action's start, the worker's arrival and the finish back here. Wanders at random meanwhile.
/// </summary>
public class ObstacleCreature : CreatureBase
{
    private const float RANDOM_PAUSE_MIN = 0.5f;
    private const float RANDOM_PAUSE_MAX = 2.0f;

    protected ObstacleCreatureFake m_FakeObstacle;
    protected bool m_ActingRandomly;
    protected bool m_AttackMode;

    public Vector3 Offset
    {
        set { m_Offset = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        if (m_FakeObstacle == null) {
            m_FakeObstacle = GetComponentInChildren<ObstacleCreatureFake>();
        }
        if (m_FakeObstacle != null) {
            m_FakeObstacle.ControllingCreature = this;
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (m_data != null && m_FakeObstacle != null) {
            m_FakeObstacle.updatePosition();
        }
    }

    /// <summary>
    /// The balance's random behaviour; here any action is a short pause before wandering on.
    /// </summary>
    public virtual void PerformAIAction(string action)
    {
        setIdle();
        Invoke("RandomMove", Random.Range(RANDOM_PAUSE_MIN, RANDOM_PAUSE_MAX));
    }

    /// <summary>
    /// One step to a random walkable neighbour in range, preferring not to turn back; with the
    /// balance's action chance it performs the random behaviour instead.
    /// </summary>
    public void RandomMove()
    {
        CancelInvoke("RandomMove");
        if (!m_ActingRandomly || m_ParentField == null) {
            return;
        }
        CreatureBalance balance = m_CreatureData.Balance;
        if (!string.IsNullOrEmpty(balance.RandomBehavior) && Random.value < balance.ActionChance) {
            PerformAIAction(balance.RandomBehavior);
            return;
        }
        List<Field> choices = new List<Field>();
        foreach (Field field in m_ParentField.Neighbors) {
            if (field != PreviousField && IsTargetInRange(field) && !field.isBlocking() && (!field.IsWater || CanTravelOnWater)) {
                choices.Add(field);
            }
        }
        if (choices.Count == 0 && PreviousField != null) {
            choices.Add(PreviousField);
        }
        if (choices.Count == 0) {
            setIdle();
            Invoke("RandomMove", RANDOM_PAUSE_MAX);
            return;
        }
        Goto_simple(choices[Random.Range(0, choices.Count)]);
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);
        if (m_ActingRandomly) {
            Invoke("RandomMove", Random.Range(RANDOM_PAUSE_MIN, RANDOM_PAUSE_MAX));
        }
    }

    /// <summary>
    /// Workers are on their way: it stops wandering once the current step is done.
    /// </summary>
    public virtual void OnFakeActionStarted()
    {
        m_ActingRandomly = false;
        CancelInvoke("RandomMove");
    }

    public virtual void OnFakeCreatureArrived(float workTime)
    {
        StopMoving();
        setIdle();
    }

    /// <summary>
    /// The action on the fake is done; it can't be acted on again until it is made dead.
    /// </summary>
    public virtual void OnFakeActionFinished()
    {
        m_FakeObstacle.FakeDead = false;
    }

    // The fake can't be acted on any more, and an action queued on it is dropped.
    protected void ReleaseFake()
    {
        m_FakeObstacle.FakeDead = false;
        if (m_FakeObstacle.Chained) {
            Singleton<ChainManager>.Instance.RemoveFromChainList(m_FakeObstacle);
        }
    }

    protected override void killYourself()
    {
        if (m_FakeObstacle != null) {
            ReleaseFake();
            m_FakeObstacle.clearFieldLock();
            if (m_FakeObstacle.transform.parent != transform) {
                Destroy(m_FakeObstacle.gameObject);
            }
        }
        base.killYourself();
    }
}

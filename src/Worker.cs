using UnityEngine;

/// <summary>
/// Creature the player sends to work: carries gains to the storage, takes the next chained task
/// or goes home, and in thief mode runs back to its starting field when caught.
/// </summary>
public class Worker : CreatureBase
{
    protected HumanResourceType m_HumanResourceType;
    protected WaterTank m_RegisteredWaterTank;

    private Field m_ThiefModeStartingPosition;
    private bool m_ThiefModeEscaping;

    public int[] CarriedObjectCosts
    {
        get { return m_CarriedCosts; }
    }

    public int[] CarriedObjectSpecialCosts
    {
        get { return m_CarriedSpecialCosts; }
    }

    public Field ThiefModeStartingPosition
    {
        set { m_ThiefModeStartingPosition = value; }
    }

    public bool ThiefModeEscaping
    {
        get { return m_ThiefModeEscaping; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_HumanResourceType = HumanResourceType.Worker;
        // A scorpion's step asks the workers around where they are.
        Singleton<EventManager>.Instance.Bind(GameEvent.ScorpionNotifiesActor, this, (param) => NotifyScorpions());
    }

    protected override void Step()
    {
        base.Step();
        NotifyScorpions();
    }

    private void NotifyScorpions()
    {
        if (!IsAtHome) {
            Singleton<EventManager>.Instance.Trigger(GameEvent.ActorNotifiesScorpion, this);
        }
    }

    /// <summary>
    /// Ends the action on obj: the gains carried go to the nearest built storage (or are added at
    /// once when there is none), then the next chained task or home.
    /// </summary>
    public virtual void OnActionFinished(ObjectBase obj)
    {
        EndAction();
        if (isCarrying()) {
            Storage storage = null;
            float best = 0f;
            foreach (Storage candidate in FindObjectsOfType<Storage>()) {
                float distance = Vector3.Distance(candidate.transform.position, transform.position);
                if (!candidate.isDead() && (storage == null || distance < best)) {
                    storage = candidate;
                    best = distance;
                }
            }
            if (storage != null) {
                GoToAction(storage);
                return;
            }
            DeliverCarried(obj != null ? obj.gameObject : gameObject);
        }
        if (!Singleton<ChainManager>.Instance.startNextChainedTask(this)) {
            GoHome();
        }
    }

    public void RegisterWaterTank(WaterTank tank)
    {
        m_RegisteredWaterTank = tank;
    }

    public void setHappy()
    {
        ChangeVisibility(true);
        setAnimation("Happy");
    }

    /// <summary>
    /// Caught by a guard: runs back to the starting field and cannot be sent meanwhile.
    /// </summary>
    public void ThiefModeEscape()
    {
        if (m_ThiefModeStartingPosition == null) {
            return;
        }
        m_ThiefModeEscaping = true;
        m_Busy = true;
        CurrentActionObject = null;
        setAnimation("Run");
        Goto(m_ThiefModeStartingPosition);
        if (m_data == null) {
            // No way back: it stays where it is.
            m_ThiefModeEscaping = false;
            m_Busy = false;
        }
    }

    public override void OnArrival(Field field)
    {
        if (m_ThiefModeEscaping) {
            m_ThiefModeEscaping = false;
            m_Busy = false;
            setIdle();
            Singleton<ChainManager>.Instance.startNextChainedTask(this);
            return;
        }
        base.OnArrival(field);
    }
}

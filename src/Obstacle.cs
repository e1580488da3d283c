using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level object workers act on. A click on a dead obstacle schedules its action: the costs are paid, the creatures the
/// balance asks for are sent (or the action waits in the chain until they are free), they work for the work time, then
/// the obstacle comes alive and gives its gains.
/// </summary>
public class Obstacle : ObjectBase
{
    public GameObject m_ProgressBarPrefab;
    public GameObject m_ChainTickPrefab;

    protected ObstacleCreature m_ControllingCreature;
    protected GameObject m_ChainTick;
    protected Dictionary<HumanResourceType, int> m_CreatureTypesList = new Dictionary<HumanResourceType, int>();
    protected int m_HasWater;
    protected int m_DegradeLimit;
    protected bool m_IsAttacked;

    private bool m_Chained;
    private bool m_EnableCollision = true;
    private bool m_GaveResource;
    private bool m_Working;
    private int m_CreaturesSent;
    private List<CreatureBase> m_Creatures = new List<CreatureBase>();
    private List<CreatureBase> m_ArrivedCreatures = new List<CreatureBase>();
    private int[] m_ActionCosts;
    private int[] m_ActionSpecialCosts;
    private GameObject m_ProgressBar;

    public ObstacleCreature ControllingCreature
    {
        set { m_ControllingCreature = value; }
    }

    /// <summary>
    /// Waiting in the chain for free creatures; a tick shows it meanwhile.
    /// </summary>
    public virtual bool Chained
    {
        get { return m_Chained; }
        set
        {
            m_Chained = value;
            if (value && m_ChainTick == null && m_ChainTickPrefab != null)
            {
                m_ChainTick = Instantiate(m_ChainTickPrefab, transform.position, Quaternion.identity) as GameObject;
            }
            else if (!value && m_ChainTick != null)
            {
                Destroy(m_ChainTick);
                m_ChainTick = null;
            }
        }
    }

    public bool IsAttacked
    {
        get { return m_IsAttacked; }
        set { m_IsAttacked = value; }
    }

    public bool EnableCollision
    {
        set
        {
            m_EnableCollision = value;
            if (collider2D != null)
            {
                collider2D.enabled = value;
            }
        }
    }

    /// <summary>
    /// The costs of the current state were paid; cleared when the object changes state, so the next action pays again.
    /// </summary>
    public bool GaveResource
    {
        get { return m_GaveResource; }
        set { m_GaveResource = value; }
    }

    /// <summary>
    /// Water still owed: one unit per Waterguy the action needs, less the units brought.
    /// </summary>
    internal int RemainingWater
    {
        get
        {
            int need;
            getCreatureTypesList().TryGetValue(HumanResourceType.Waterguy, out need);
            return Mathf.Max(0, need - m_HasWater);
        }
    }

    public override string UniqueID
    {
        get { return m_ControllingCreature != null ? null : base.UniqueID; }
    }

    protected override void Awake()
    {
        base.Awake();
        if (m_DynamicFields != null && m_DynamicFields.HasField("degradelimit"))
        {
            m_DegradeLimit = Utils.ToInt(m_DynamicFields.GetValue("degradelimit"), 0);
        }
    }

    protected override void OnDestroy()
    {
        if (Chained)
        {
            ChainManager.Instance.RemoveFromChainList(this);
        }
        if (m_ChainTick != null)
        {
            Destroy(m_ChainTick);
        }
        base.OnDestroy();
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();
        abortAction();
    }

    protected override void OnBalanceSwitched(bool revert)
    {
        base.OnBalanceSwitched(revert);
        Dictionary<HumanResourceType, int> types = m_LevelObject.Balance.CreatureTypes;
        m_CreatureTypesList = types != null ? new Dictionary<HumanResourceType, int>(types) : new Dictionary<HumanResourceType, int>();
        if (revert)
        {
            abortAction();
        }
        resetForNextAction();
    }

    public override int GetRaycastPriority()
    {
        return m_EnableCollision ? base.GetRaycastPriority() : -1;
    }

    public virtual bool areAnyCreaturesSent()
    {
        return m_CreaturesSent > 0;
    }

    public virtual void OnSortedMouseUp()
    {
        // A living, attacked or already scheduled object takes no new action.
        if (!isDead() || m_IsAttacked || m_ActionCosts != null)
        {
            return;
        }
        // One that can't be done now says why (a choice menu opens inactive, to turn active once it can be done).
        if (!canBeDone())
        {
            ShowInactiveChoiceMenu();
            return;
        }
        scheduleAction();
    }

    private bool canBeDone()
    {
        return ParentField != null && ParentField.IsReachable && hasEnoughHumanResorces() && canAffordAction(true);
    }

    protected virtual void scheduleAction()
    {
        if (m_ActionCosts != null || m_IsAttacked || areAnyCreaturesSent())
        {
            return;
        }
        if (!canBeDone())
        {
            ShowInactiveChoiceMenu();
            return;
        }
        m_ActionCosts = getObjectCosts();
        m_ActionSpecialCosts = getObjectSpecialCosts();
        if (!m_GaveResource)
        {
            ResourceManager.Instance.SubtractAllResources(m_ActionCosts, m_ActionSpecialCosts, false, gameObject);
            m_GaveResource = true;
        }
        changeIncomingTnt(1);
        if (!startAction())
        {
            ChainManager.Instance.AddToChainList(this);
        }
    }

    /// <summary>
    /// Tells why the action can't be done: the missing resource's subtitle. Objects with a choice menu show it inactive
    /// instead.
    /// </summary>
    protected virtual void ShowInactiveChoiceMenu()
    {
        IngameSubtitles.SubtitleType missing = ResourceManager.Instance.GetMissingResourceSubtitleType(getObjectCosts());
        if (missing != IngameSubtitles.SubtitleType.None)
        {
            IngameMenu.Instance.showSubtitle(missing);
        }
    }

    /// <summary>
    /// Sends the creatures of every needed type when enough of each are free; otherwise books none and returns false.
    /// </summary>
    internal bool startAction()
    {
        if (m_IsAttacked)
        {
            return false;
        }
        List<CreatureBase> picked = new List<CreatureBase>();
        foreach (KeyValuePair<HumanResourceType, int> entry in getCreatureTypesList())
        {
            if (entry.Value <= 0 || entry.Key == HumanResourceType.None)
            {
                continue;
            }
            List<CreatureBase> found;
            ResourceManager.Instance.findBestCreatures(entry.Key, entry.Value, this, out found);
            picked.AddRange(found);
            if (found.Count < entry.Value)
            {
                foreach (CreatureBase creature in picked)
                {
                    creature.clearCachedPath();
                }
                return false;
            }
        }
        m_Creatures = picked;
        m_ArrivedCreatures.Clear();
        m_CreaturesSent += picked.Count;
        if (m_ControllingCreature != null)
        {
            m_ControllingCreature.OnFakeActionStarted();
        }
        if (picked.Count == 0)
        {
            startWork();
        }
        foreach (CreatureBase creature in picked)
        {
            creature.GoToAction(this);
        }
        return true;
    }

    internal bool IsSent(CreatureBase creature)
    {
        return m_Creatures.Contains(creature);
    }

    public virtual void OnCreatureArrived(CreatureBase creature)
    {
        if (m_Working || !m_Creatures.Contains(creature) || m_ArrivedCreatures.Contains(creature))
        {
            return;
        }
        // The Waterguy has poured one unit on arriving while water was owed.
        if (creature is Waterguy && RemainingWater > 0)
        {
            m_HasWater++;
        }
        m_ArrivedCreatures.Add(creature);
        if (m_ArrivedCreatures.Count < m_Creatures.Count)
        {
            creature.setIdle();
            return;
        }
        startWork();
    }

    private void startWork()
    {
        m_Working = true;
        float time = getWorkTime();
        string anim = getObjectWorkAnimation();
        foreach (CreatureBase creature in m_Creatures)
        {
            creature.StartWork(anim);
        }
        if (m_ControllingCreature != null)
        {
            m_ControllingCreature.OnFakeCreatureArrived(time);
        }
        m_ProgressBar = showProgressBar(m_Creatures.Count > 0 ? m_Creatures[0].transform.position : transform.position, time, false);
        Invoke("finishWork", time);
    }

    private void finishWork()
    {
        m_Working = false;
        m_ProgressBar = null;
        OnActionFinish();
        // Dead again (an upgrade waits): the next action sends creatures and pays anew.
        if (isDead())
        {
            resetForNextAction();
        }
    }

    /// <summary>
    /// A bar over the worker (or over a stand) filling for time seconds, while progress bars are switched on.
    /// </summary>
    protected GameObject showProgressBar(Vector3 position, float time, bool isStand)
    {
        if (m_ProgressBarPrefab == null || !SaveManager.Instance.AreProgressBarsOn)
        {
            return null;
        }
        GameObject bar = Instantiate(m_ProgressBarPrefab) as GameObject;
        bar.GetComponent<ProgressBar>().ActivateProgressBar(position, time, isStand);
        return bar;
    }

    protected virtual void OnActionFinish()
    {
        makeAlive();
        int[] gains = positivePart(m_ActionCosts != null ? m_ActionCosts : getObjectCosts());
        int[] specialGains = positivePart(m_ActionSpecialCosts != null ? m_ActionSpecialCosts : getObjectSpecialCosts());
        m_ActionCosts = null;
        m_ActionSpecialCosts = null;
        List<CreatureBase> creatures = m_Creatures;
        m_Creatures = new List<CreatureBase>();
        m_ArrivedCreatures.Clear();

        if (gains != null || specialGains != null)
        {
            Worker carrier = creatures.Find(c => c is Worker) as Worker;
            if (carrier != null && !(this is Storage) && hasBuiltStorage())
            {
                carrier.CarryToStorage(gains, specialGains);
            }
            else
            {
                if (gains != null)
                {
                    ResourceManager.Instance.AddResources(gains, gameObject);
                }
                if (specialGains != null)
                {
                    ResourceManager.Instance.AddSpecialResources(specialGains, gameObject);
                }
            }
        }
        EventManager.Instance.Trigger(GameEvent.ObjectActionFinish, this);
        if (m_ControllingCreature != null)
        {
            m_ControllingCreature.OnFakeActionFinished();
        }
        if (m_OwnerStand != null)
        {
            m_OwnerStand.restartSpawn();
        }
        foreach (CreatureBase creature in creatures)
        {
            Worker worker = creature as Worker;
            if (worker != null)
            {
                worker.OnActionFinished(this);
            }
            else
            {
                creature.StopWork();
                creature.GoHome();
            }
        }
    }

    private static int[] positivePart(int[] values)
    {
        int[] result = new int[values.Length];
        bool any = false;
        for (int i = 0; i < values.Length; i++)
        {
            result[i] = Mathf.Max(0, values[i]);
            any |= result[i] > 0;
        }
        return any ? result : null;
    }

    private static bool hasBuiltStorage()
    {
        foreach (Storage storage in FindObjectsOfType<Storage>())
        {
            if (!storage.isDead())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Drops the scheduled action: out of the chain (paid costs back), work stopped, creatures sent home.
    /// </summary>
    internal void abortAction()
    {
        if (Chained)
        {
            ChainManager.Instance.RemoveFromChainList(this);
        }
        CancelInvoke("finishWork");
        m_Working = false;
        if (m_ProgressBar != null)
        {
            Destroy(m_ProgressBar);
            m_ProgressBar = null;
        }
        foreach (CreatureBase creature in m_Creatures)
        {
            if (creature != null)
            {
                creature.StopWork();
                creature.GoHome();
            }
        }
        if (m_ActionCosts != null)
        {
            changeIncomingTnt(-1);
            resetCreatureCounters();
        }
        m_Creatures.Clear();
        m_ArrivedCreatures.Clear();
        m_ActionCosts = null;
        m_ActionSpecialCosts = null;
    }

    /// <summary>
    /// Called by the chain when the action leaves it unstarted: the paid costs come back.
    /// </summary>
    internal void refundAction()
    {
        if (m_ActionCosts != null)
        {
            changeIncomingTnt(-1);
            if (m_GaveResource)
            {
                ResourceManager.Instance.SubtractAllResources(m_ActionCosts, m_ActionSpecialCosts, true, gameObject);
                m_GaveResource = false;
            }
        }
        m_ActionCosts = null;
        m_ActionSpecialCosts = null;
    }

    /// <summary>
    /// TNT an action gains is on its way to the demolition stand from scheduling until the gains arrive there.
    /// </summary>
    private void changeIncomingTnt(int sign)
    {
        int tnt = m_ActionSpecialCosts[(int)SpecialResourceType.TNT];
        if (tnt > 0 && GameWorld.Instance.Demostand != null)
        {
            GameWorld.Instance.Demostand.IsComming += sign * tnt;
        }
    }

    public virtual string getObjectWorkAnimation()
    {
        return m_LevelObject.Balance.WorkAnim;
    }

    public virtual int[] getObjectCosts()
    {
        int[] costs = m_LevelObject.Balance.Costs;
        return costs != null ? (int[])costs.Clone() : new int[5];
    }

    public virtual int[] getObjectSpecialCosts()
    {
        int[] costs = m_LevelObject.Balance.SpecialCosts;
        return costs != null ? (int[])costs.Clone() : new int[5];
    }

    public virtual Dictionary<HumanResourceType, int> getCreatureTypesList()
    {
        return m_CreatureTypesList;
    }

    /// <summary>
    /// True when this object's action should not count towards the level's goals.
    /// </summary>
    public virtual bool IgnoreGoal()
    {
        return false;
    }

    /// <summary>
    /// Damage can take it back while its frame is above the degrade limit.
    /// </summary>
    public virtual bool IsDamageable()
    {
        return m_FrameAssist != null && m_FrameAssist.Frame > m_DegradeLimit;
    }

    public virtual void BeforeDamageMe()
    {
        abortAction();
    }

    /// <summary>
    /// Reverts the object to its unbuilt state: dead, no action, costs to be paid again.
    /// </summary>
    public virtual void DamageMe()
    {
        abortAction();
        makeDead();
        m_IsAttacked = false;
    }

    /// <summary>
    /// Whether creatures may walk across its field while it is dead.
    /// </summary>
    public virtual bool isRunThrough()
    {
        return false;
    }

    protected virtual float getWorkTime()
    {
        return m_LevelObject.Balance.WorkTime;
    }

    /// <summary>
    /// Lets the next action send creatures again.
    /// </summary>
    protected void resetCreatureCounters()
    {
        m_CreaturesSent = 0;
    }

    internal void resetForNextAction()
    {
        resetCreatureCounters();
        m_GaveResource = false;
    }
}

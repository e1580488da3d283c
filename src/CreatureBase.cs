using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every creature: walks field by field along a found path, works at obstacles, carries
/// gains to the storage, goes home, and can be dazed.
/// </summary>
public class CreatureBase : StateBehaviour
{
    /// <summary>
    /// One leg of a walk: from Begin to End, Length units long, started at StartTime.
    /// </summary>
    public class MoveData
    {
        public float StartTime;
        public float Length;
        public Vector3 Begin;
        public Vector3 End;
    }

    // A balance speed of 100 walks 50 units a second.
    public const float WORKER_SPEED_MOD = 0.5f;
    private const int DEFAULT_SPEED = 100;
    private const float DAZE_DURATION = 2.5f;
    private const float DAZE_COOLDOWN = 5.0f;
    private const float RANDOM_MOVE_RANGE = 100.0f;

    // Set on prefabs that sail (rafts).
    public bool m_CanTravelOnWater;

    protected Field m_ParentField;
    protected Field m_TargetField;
    protected List<Field> m_path = new List<Field>();
    protected MoveData m_data;
    protected int m_Speed;
    protected CreatureData m_CreatureData;
    protected HomeObject m_Home;
    protected CreatureSfx _sfx = new CreatureSfx();
    protected Vector3 m_Offset;
    protected int[] m_CarriedCosts;
    protected int[] m_CarriedSpecialCosts;
    protected bool m_Busy;

    private Field m_PreviousField;
    private ObjectBase m_TargetObj;
    private ObjectBase m_CachedTarget;
    private List<Field> m_CachedPath;
    private float m_PathCost;
    private float m_CachedDistance;
    private int m_CreatureId;
    private bool m_IsAtHome;
    private bool m_Booked;
    private bool m_GoingHome;
    private bool m_WorkInProgress;
    private bool m_Dazed;
    private bool m_DazedWhileMoving;
    private float m_DazeCooldown;
    private float m_NextDazeTime;
    private Vector3 m_StartPosition;
    private string m_Animation;

    public Field ParentField
    {
        get { return m_ParentField; }
        set { m_ParentField = value; }
    }

    public Field PreviousField
    {
        get { return m_PreviousField; }
    }

    public ObjectBase TargetObj
    {
        get { return m_TargetObj; }
    }

    public ObjectBase CurrentActionObject
    {
        set { m_TargetObj = value; }
    }

    public HomeObject Home
    {
        get { return m_Home; }
    }

    /// <summary>
    /// A creature at home is hidden inside it.
    /// </summary>
    public bool IsAtHome
    {
        get { return m_IsAtHome; }
        set
        {
            m_IsAtHome = value;
            ChangeVisibility(!value);
        }
    }

    public int CreatureId
    {
        get { return m_CreatureId; }
        set { m_CreatureId = value; }
    }

    public float CachedDistanceToTarget
    {
        get { return m_CachedDistance; }
        set { m_CachedDistance = value; }
    }

    public bool Busy
    {
        get { return m_Busy; }
    }

    public bool Dazed
    {
        get { return m_Dazed; }
    }

    public bool CanBeDazed
    {
        get { return !m_Dazed && !m_IsAtHome && Time.time >= m_NextDazeTime; }
    }

    public bool WorkInProgress
    {
        get { return m_WorkInProgress; }
    }

    public bool CanTravelOnWater
    {
        get { return m_CanTravelOnWater; }
    }

    protected virtual void Awake()
    {
        m_StartPosition = transform.position;

        string type = GetType().Name.ToLower();
        m_CreatureData = new CreatureData();
        m_CreatureData.Balance = Singleton<BalanceManager>.Instance.GetCreatureBalance(type);
        if (m_CreatureData.Balance == null) {
            Debug.LogError("No creature balance for " + type);
            m_CreatureData.Balance = new CreatureBalance();
            m_CreatureData.Balance.Speed = DEFAULT_SPEED;
        }
        UpdateSpeed();
    }

    protected virtual void OnDestroy()
    {
        Singleton<EventManager>.Instance.Unbind(this);
    }

    protected virtual void UpdateSpeed()
    {
        m_Speed = m_CreatureData.Balance.Speed;
    }

    public float GetSpeed()
    {
        return m_Speed * WORKER_SPEED_MOD;
    }

    // Movement

    protected virtual void FixedUpdate()
    {
        if (m_data != null) {
            float done = (Time.time - m_data.StartTime) * GetSpeed() / m_data.Length;
            transform.position = Vector3.Lerp(m_data.Begin, m_data.End, done);
            if (done >= 1f) {
                Step();
            }
        }
        if (renderer != null && renderer.enabled) {
            _sfx.Update(transform);
        }
    }

    /// <summary>
    /// Runs when a leg ends: the creature stands on the leg's field and sets off on the next leg,
    /// or arrives. A subclass that dropped m_data before calling this stopped the walk.
    /// </summary>
    protected virtual void Step()
    {
        bool stopped = m_data == null;
        if (m_TargetField != null && m_TargetField != m_ParentField) {
            m_PreviousField = m_ParentField;
            m_ParentField = m_TargetField;
        }
        m_data = null;
        if (!stopped && m_path != null && m_path.Count > 0) {
            Field next = m_path[0];
            m_path.RemoveAt(0);
            StartLeg(next);
            return;
        }
        Field reached = m_TargetField;
        m_TargetField = null;
        if (!stopped) {
            OnArrival(reached);
        }
    }

    /// <summary>
    /// Walks to the field along a found path; an unreachable field leaves the creature idle.
    /// </summary>
    public void Goto(Field field)
    {
        if (field == null) {
            return;
        }
        List<Field> path = SearchPath(field);
        if (path == null) {
            StopMoving();
            setIdle();
            return;
        }
        FollowPath(path, field);
    }

    /// <summary>
    /// Moves straight to the field, without pathfinding.
    /// </summary>
    public void Goto_simple(Field field)
    {
        if (field == null) {
            return;
        }
        m_path = new List<Field>();
        SetMoveAnimation();
        StartLeg(field);
    }

    private void FollowPath(List<Field> path, Field destination)
    {
        m_path = path;
        if (m_path.Count == 0) {
            // Already on the field: a last short leg onto its spot.
            m_path.Add(destination);
        }
        Field first = m_path[0];
        m_path.RemoveAt(0);
        SetMoveAnimation();
        StartLeg(first);
    }

    private void StartLeg(Field next)
    {
        m_TargetField = next;
        MoveTo(next.transform.position + m_Offset);
    }

    /// <summary>
    /// Starts a leg from the current position to a point; Step follows at its end.
    /// </summary>
    protected void MoveTo(Vector3 end)
    {
        Vector3 begin = transform.position;
        end.z = begin.z;
        m_data = new MoveData();
        m_data.StartTime = Time.time;
        m_data.Begin = begin;
        m_data.End = end;
        m_data.Length = Vector3.Distance(begin, end);
        if (m_data.Length < 0.01f) {
            m_data.Length = 0.01f;
        }
        LookAt(end);
    }

    protected void StopMoving()
    {
        m_data = null;
        m_path = new List<Field>();
    }

    private void SetMoveAnimation()
    {
        if (m_Animation != "Run") {
            setAnimation("Walk");
        }
    }

    /// <summary>
    /// The fields after the current one up to the destination, empty when already there, null
    /// when there is no way; m_PathCost gets the path's length.
    /// </summary>
    private List<Field> SearchPath(Field destination)
    {
        if (m_ParentField == null) {
            m_ParentField = Field.FindNearest(this);
        }
        m_PathCost = 0f;
        if (destination == null || m_ParentField == null) {
            return null;
        }
        if (m_ParentField == destination) {
            return new List<Field>();
        }
        PathfindingManager.Path path = Singleton<PathfindingManager>.Instance.FindPath(m_ParentField, destination, this);
        if (path == null) {
            return null;
        }
        // A path runs from its end back to its start.
        List<Field> fields = new List<Field>(path);
        fields.Reverse();
        fields.RemoveAt(0);
        m_PathCost = path.TotalCost;
        return fields;
    }

    private static Field TargetFieldOf(ObjectBase target)
    {
        // A creature's fake stands wherever its creature is now.
        if (target is ObstacleCreatureFake) {
            return Field.FindNearest(target);
        }
        return target.ParentField;
    }

    /// <summary>
    /// Finds the way to the target and keeps its length in CachedDistanceToTarget. reuseCached
    /// takes a cached path to the same target as found; cache keeps the path for the coming walk.
    /// </summary>
    public bool findPath(ObjectBase target, bool reuseCached, bool cache)
    {
        if (reuseCached && m_CachedPath != null && m_CachedTarget == target) {
            return true;
        }
        List<Field> path = SearchPath(TargetFieldOf(target));
        if (path == null) {
            return false;
        }
        m_CachedDistance = m_PathCost;
        if (cache) {
            m_CachedPath = path;
            m_CachedTarget = target;
        }
        return true;
    }

    public void clearCachedPath()
    {
        m_CachedPath = null;
        m_CachedTarget = null;
        if (m_Booked) {
            m_Booked = false;
            m_Busy = false;
        }
    }

    /// <summary>
    /// Books the creature and its cached path for the coming action, so no other action takes it
    /// before GoToAction sends it.
    /// </summary>
    public void performMultijobReserveOnCachedPath()
    {
        m_Booked = true;
        m_Busy = true;
    }

    // Actions

    public void GoToAction(Obstacle target)
    {
        m_Booked = false;
        m_GoingHome = false;
        m_Busy = true;
        m_TargetObj = target;
        if (m_IsAtHome) {
            IsAtHome = false;
        }
        if (!findPath(target, true, true)) {
            GoHome();
            return;
        }
        List<Field> path = m_CachedPath;
        clearCachedPath();
        FollowPath(path, TargetFieldOf(target));
    }

    public virtual void OnArrival(Field field)
    {
        setIdle();
        if (m_GoingHome) {
            m_GoingHome = false;
            IsAtHome = true;
            return;
        }
        Obstacle target = m_TargetObj as Obstacle;
        if (m_Busy && target != null && !m_WorkInProgress) {
            LookAt(target.transform.position);
            target.OnCreatureArrived(this);
        }
    }

    public void StartWork(string anim)
    {
        m_WorkInProgress = true;
        setAnimation(string.IsNullOrEmpty(anim) ? "Work" : anim);
    }

    public void StopWork()
    {
        m_WorkInProgress = false;
        setIdle();
    }

    /// <summary>
    /// Ends the current action: no longer busy or working, no target.
    /// </summary>
    protected void EndAction()
    {
        m_WorkInProgress = false;
        m_Busy = false;
        m_TargetObj = null;
    }

    public void GoHome()
    {
        EndAction();
        Field homeField = m_Home != null ? m_Home.ParentField : null;
        List<Field> path = SearchPath(homeField);
        if (path == null) {
            setIdle();
            return;
        }
        m_GoingHome = true;
        FollowPath(path, homeField);
    }

    public void setHome(HomeObject home)
    {
        m_Home = home;
        if (home != null) {
            IsAtHome = true;
        }
    }

    // Carrying to the storage

    /// <summary>
    /// Takes an action's gains along, to be added when the creature reaches a storage.
    /// </summary>
    public void CarryToStorage(int[] costs, int[] specialCosts)
    {
        m_CarriedCosts = costs;
        m_CarriedSpecialCosts = specialCosts;
    }

    public bool isCarrying()
    {
        return m_CarriedCosts != null || m_CarriedSpecialCosts != null;
    }

    protected void DeliverCarried(GameObject source)
    {
        if (m_CarriedCosts != null) {
            Singleton<ResourceManager>.Instance.AddResources(m_CarriedCosts, source);
        }
        if (m_CarriedSpecialCosts != null) {
            Singleton<ResourceManager>.Instance.AddSpecialResources(m_CarriedSpecialCosts, source);
        }
        m_CarriedCosts = null;
        m_CarriedSpecialCosts = null;
    }

    public void OnStorageArrival()
    {
        DeliverCarried(m_TargetObj != null ? m_TargetObj.gameObject : gameObject);
        EndAction();
        if (!Singleton<ChainManager>.Instance.startNextChainedTask(this)) {
            GoHome();
        }
    }

    // Looks and state

    public virtual bool IsTargetInRange(Field target)
    {
        return Vector2.Distance(target.transform.position, m_StartPosition) <= RANDOM_MOVE_RANGE;
    }

    /// <summary>
    /// Faces left or right towards the field.
    /// </summary>
    public void LookAt(Field field)
    {
        LookAt(field.transform.position);
    }

    public void LookAt(Vector3 point)
    {
        float dx = point.x - transform.position.x;
        if (Mathf.Abs(dx) < 0.01f) {
            return;
        }
        Vector3 scale = transform.localScale;
        scale.x = dx < 0 ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;
    }

    /// <summary>
    /// The stand-in engine has no animator, so only the clip's name is kept.
    /// </summary>
    public void setAnimation(string anim)
    {
        m_Animation = anim;
    }

    public void setAnimation(string layer, string anim, float speed, float startTime)
    {
        setAnimation(anim);
    }

    public void setIdle()
    {
        setAnimation("Idle");
    }

    public void ChangeVisibility(bool visible)
    {
        Utils.SetVisible(gameObject, visible);
    }

    /// <summary>
    /// Higher values win clicks: 0 when hidden or off-field, 1 on an unreachable field, 2
    /// otherwise.
    /// </summary>
    public virtual int GetRaycastPriority()
    {
        if (m_IsAtHome || m_ParentField == null || renderer == null || !renderer.enabled) {
            return 0;
        }
        return m_ParentField.IsReachable ? 2 : 1;
    }

    /// <summary>
    /// Stuns the creature where it stands; a scorpion's own duration and cooldown apply. The walk
    /// goes on afterwards.
    /// </summary>
    public IEnumerator Daze(CreatureBase by)
    {
        Scorpion scorpion = by as Scorpion;
        float duration = scorpion != null ? scorpion.SCORPION_DAZE_DURATION : DAZE_DURATION;
        m_DazeCooldown = scorpion != null ? scorpion.SCORPION_DAZE_COOLDOWN : DAZE_COOLDOWN;
        m_Dazed = true;
        m_DazedWhileMoving = m_data != null;
        m_data = null;
        if (by != null) {
            LookAt(by.transform.position);
        }
        setAnimation("Dazed");
        // Timed on this creature, not by this coroutine, so the daze ends even if the biter is gone.
        Invoke("EndDaze", duration);
        yield break;
    }

    private void EndDaze()
    {
        m_Dazed = false;
        m_NextDazeTime = Time.time + m_DazeCooldown;
        if (m_DazedWhileMoving && m_TargetField != null) {
            SetMoveAnimation();
            StartLeg(m_TargetField);
        } else {
            setIdle();
        }
    }

    protected virtual void killYourself()
    {
        CancelInvoke();
        StopMoving();
        Destroy(gameObject);
    }

    protected void OnOutroDialogue()
    {
        if (m_data != null) {
            setIdle();
        }
        StopMoving();
    }

    protected virtual void OnLevelFinished()
    {
        CancelInvoke();
        OnOutroDialogue();
    }
}

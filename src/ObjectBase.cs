using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level object standing on a field: its balance entry (from the "balanceid" dynamic field), its frame (0 is the dead
/// frame), its field registration and its saved frame.
/// </summary>
public class ObjectBase : StateBehaviour
{
    protected DynamicFields m_DynamicFields;
    protected LevelObject m_LevelObject;
    protected FrameAssist m_FrameAssist;
    protected WaterTank m_RegisteredWaterTank;

    // The stand whose generated resource this is; it respawns the resource once collected.
    protected Stand m_OwnerStand;

    private Field m_ParentField;
    private FrameAssist m_OverlayFrameAssist;

    public Field ParentField
    {
        get { return m_ParentField; }
        set
        {
            // Registration follows the object only while it is registered: an object taken off its field (a fake obstacle
            // after clearFieldLock) keeps a field to walk to but no longer takes part in blocking.
            bool registered = m_ParentField == null || m_ParentField.HasObject(this);
            if (m_ParentField != null)
            {
                m_ParentField.RemoveObject(this);
            }
            m_ParentField = value;
            if (m_ParentField != null && registered)
            {
                m_ParentField.AddObject(this);
            }
        }
    }

    public LevelObject ObjectLevelObject
    {
        get { return m_LevelObject; }
    }

    /// <summary>
    /// The save key: the "id" dynamic field, else name and position. Objects owned by a stand or carried by a creature are
    /// saved by their owner.
    /// </summary>
    public override string UniqueID
    {
        get
        {
            if (m_OwnerStand != null || (transform.parent != null && transform.parent.GetComponent<CreatureBase>() != null))
            {
                return null;
            }
            if (m_DynamicFields != null && m_DynamicFields.HasField("id"))
            {
                return m_DynamicFields.GetValue("id");
            }
            return string.Format("{0}_{1}_{2}", name, transform.position.x, transform.position.y);
        }
    }

    protected virtual void Awake()
    {
        m_DynamicFields = GetComponent<DynamicFields>();
        m_FrameAssist = GetComponent<FrameAssist>();
        Transform overlay = transform.FindChild("Overlay");
        if (overlay != null)
        {
            m_OverlayFrameAssist = overlay.GetComponent<FrameAssist>();
        }
        initLevelObject();
        if (m_ParentField == null)
        {
            ParentField = Field.FindNearest(this);
        }
        EventManager.Instance.Bind(GameEvent.LevelFinished, this, delegate(object o) { OnLevelFinished(); });
        EventManager.Instance.Bind(GameEvent.OutroDialogue, this, delegate(object o) { OnOutroDialogue(); });
        // Clicks reach level objects through the sorted raycast, so a level with objects always has one.
        SortedRaycastManager manager = SortedRaycastManager.Instance;
    }

    protected virtual void Start()
    {
        initLevelObject();
        if (m_ParentField == null)
        {
            ParentField = Field.FindNearest(this);
        }
        Field.ReachabilityChanged();
    }

    protected virtual void OnDestroy()
    {
        RemoveObjectFromCollisionSet(this);
        EventManager.Instance.Unbind(this);
    }

    protected virtual void OnLevelFinished()
    {
        CancelInvoke();
    }

    protected virtual void OnOutroDialogue()
    {
        ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;
        if (menu != null && menu.Target == this)
        {
            menu.Hide();
        }
    }

    private void initLevelObject()
    {
        if (m_LevelObject != null)
        {
            return;
        }
        string id = m_DynamicFields != null ? m_DynamicFields.GetValue("balanceid") : null;
        if (id == null)
        {
            return;
        }
        m_LevelObject = new LevelObject();
        m_LevelObject.BalanceIDBase = id;
        if (m_DynamicFields.HasField("sortpoint"))
        {
            m_LevelObject.SortPoint = Utils.ToVector2(m_DynamicFields.GetValue("sortpoint"));
        }
        switchSubType(id, false, false);
    }

    /// <summary>
    /// Makes the object use the balance entry named id. revert is set when damage turns it back to its original entry;
    /// standResource when a stand's generated resource takes the entry as its own base.
    /// </summary>
    public void switchSubType(string id, bool revert, bool standResource)
    {
        if (m_LevelObject == null)
        {
            m_LevelObject = new LevelObject();
            m_LevelObject.BalanceIDBase = id;
        }
        ObjectBalance balance = BalanceManager.Instance.GetObjectBalance(id);
        if (balance == null)
        {
            Debug.LogError("ObjectBase: no balance entry " + id + " for " + name);
            if (m_LevelObject.Balance != null)
            {
                return;
            }
            balance = new ObjectBalance();
        }
        m_LevelObject.BalanceID = id;
        m_LevelObject.Balance = balance;
        if (standResource)
        {
            m_LevelObject.BalanceIDBase = id;
        }
        OnBalanceSwitched(revert);
    }

    /// <summary>
    /// Runs after the balance entry changed.
    /// </summary>
    protected virtual void OnBalanceSwitched(bool revert)
    {
        Field.ReachabilityChanged();
    }

    public virtual bool isDead()
    {
        return m_FrameAssist != null && m_FrameAssist.Frame == 0;
    }

    /// <summary>
    /// The object needs an action again, with fresh counters and costs to pay.
    /// </summary>
    public void makeDead()
    {
        SetFrame(0);
        Obstacle obstacle = this as Obstacle;
        if (obstacle != null)
        {
            obstacle.resetForNextAction();
        }
    }

    public void makeAlive()
    {
        SetFrame(getLivingFrame());
    }

    protected void SetFrame(int frame)
    {
        if (m_FrameAssist != null)
        {
            m_FrameAssist.Frame = frame;
        }
        if (m_OverlayFrameAssist != null)
        {
            m_OverlayFrameAssist.Frame = frame == getLivingFrame() ? getLivingOverlayFrame() : 0;
        }
        Field.ReachabilityChanged();
    }

    protected virtual int getLivingFrame()
    {
        return 1;
    }

    protected virtual int getLivingOverlayFrame()
    {
        return 1;
    }

    public void setOwnedByStand(Stand stand)
    {
        m_OwnerStand = stand;
    }

    /// <summary>
    /// True when the level has, in all, as many creatures of each type as the action needs.
    /// </summary>
    public bool hasEnoughHumanResorces()
    {
        Obstacle obstacle = this as Obstacle;
        if (obstacle == null)
        {
            return false;
        }
        foreach (KeyValuePair<HumanResourceType, int> entry in obstacle.getCreatureTypesList())
        {
            if (entry.Value > 0 && entry.Key != HumanResourceType.None && !ResourceManager.Instance.CheckHumanResource(entry.Key, entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when the resources cover the costs and the TNT stand can take the TNT change; blink marks a real click (the
    /// missing resources blink and a full TNT stand says so).
    /// </summary>
    public bool canAffordAction(bool blink)
    {
        Obstacle obstacle = this as Obstacle;
        if (obstacle == null)
        {
            return false;
        }
        if (obstacle.GaveResource)
        {
            return true;
        }
        bool affordable = ResourceManager.Instance.CheckResources(obstacle.getObjectCosts(), blink);
        int tnt = obstacle.getObjectSpecialCosts()[(int)SpecialResourceType.TNT];
        if (tnt != 0 && GameWorld.Instance.Demostand != null && !GameWorld.Instance.Demostand.CheckStandTNTCount(tnt, blink))
        {
            affordable = false;
        }
        return affordable;
    }

    public int getRemainingWaterCost()
    {
        Obstacle obstacle = this as Obstacle;
        return obstacle == null ? 0 : obstacle.RemainingWater;
    }

    public virtual void RegisterWaterTank(WaterTank tank)
    {
        m_RegisteredWaterTank = tank;
    }

    protected void RemoveObjectFromCollisionSet(ObjectBase obj)
    {
        if (obj.ParentField != null)
        {
            obj.ParentField.RemoveObject(obj);
        }
    }

    /// <summary>
    /// Click order of overlapping objects: 2 on a reachable field, 1 on an unreachable one, 0 without a field, -1 when it
    /// takes no clicks.
    /// </summary>
    public virtual int GetRaycastPriority()
    {
        if (m_ParentField == null)
        {
            return 0;
        }
        return m_ParentField.IsReachable ? 2 : 1;
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        if (m_FrameAssist != null)
        {
            ctx["frame"] = m_FrameAssist.Frame;
        }
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        if (ctx.ContainsKey("frame"))
        {
            SetFrame(Convert.ToInt32(ctx["frame"]));
        }
    }
}

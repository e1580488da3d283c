using System.Collections;
using UnityEngine;

/// <summary>
/// A stand that, once built, produces a resource object beside it (m_GeneratedResource). The resource waits dead until a
/// worker collects it for its gains; then the stand makes it again after the respawn time and glows while it waits.
/// </summary>
public class Stand : LevelingObstacle
{
    protected static float GLOW_TIME = 0.5f;
    protected static Hashtable GLOW_PARAMS = iTween.Hash("color", new Color(1f, 1f, 0.6f, 1f), "time", GLOW_TIME,
        "looptype", "pingPong", "easetype", "easeInOutExpo");

    public GameObject m_GeneratedResource;
    public float m_RespawnTime = 10f;

    protected ObjectBase m_GenResObject;

    private GameObject m_RespawnBar;

    protected bool IsGlowEvent { get; set; }

    protected override void Start()
    {
        // A subclass may set its level cap before calling in; LevelingObstacle's Start clears it.
        int presetMaxLevel = m_maxLevel;
        base.Start();
        m_maxLevel = presetMaxLevel > 0 ? presetMaxLevel : standLevelCap();
        if (m_DynamicFields != null && m_DynamicFields.HasField("respawntime"))
        {
            m_RespawnTime = Utils.ToFloat(m_DynamicFields.GetValue("respawntime"));
        }
        if (m_GenResObject == null && m_GeneratedResource != null)
        {
            m_GenResObject = m_GeneratedResource.GetComponent<ObjectBase>();
            m_GenResObject.setOwnedByStand(this);
        }
        setLevel(m_FrameAssist.Frame, true);
        if (m_GenResObject == null)
        {
            return;
        }
        if (m_level == 0)
        {
            // Nothing to collect before the stand is built.
            m_GenResObject.makeAlive();
            m_GenResObject.gameObject.SetActive(false);
        }
        else if (m_GenResObject.isDead())
        {
            respawnResource();
        }
        else
        {
            restartSpawn();
        }
    }

    /// <summary>
    /// The level table's cap for this kind of stand, by the resource named at the start of its balance id.
    /// </summary>
    private int standLevelCap()
    {
        LevelManager.LevelData level = LevelManager.Instance.CurrentLevel;
        string id = m_LevelObject.BalanceIDBase.ToLower();
        int cap = id.StartsWith("tool") ? level.ToolStandLev : id.StartsWith("seed") ? level.SeedStandLev
            : id.StartsWith("wood") ? level.WoodStandLev : id.StartsWith("rock") ? level.RockStandLev
            : id.StartsWith("cash") ? level.CashStandLev : id.StartsWith("water") ? level.WaterStandLev : level.GeneralStandLev;
        return Mathf.Max(1, cap);
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["resourceWaiting"] = m_GenResObject != null && m_GenResObject.isDead();
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        stopRespawn();
        if (m_GenResObject == null || m_level == 0)
        {
            return;
        }
        if (ctx.ContainsKey("resourceWaiting") && System.Convert.ToBoolean(ctx["resourceWaiting"]))
        {
            respawnResource();
        }
        else
        {
            m_GenResObject.makeAlive();
            restartSpawn();
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        // Built (or upgraded): production starts unless a resource already waits.
        if (m_GenResObject != null && !m_GenResObject.isDead())
        {
            restartSpawn();
        }
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();
        stopRespawn();
        removeGlowEvent();
    }

    /// <summary>
    /// Counts the respawn time down again; the resource comes when it runs out. Called when the resource was collected.
    /// </summary>
    public virtual void restartSpawn()
    {
        stopRespawn();
        if (m_level == 0)
        {
            return;
        }
        m_RespawnBar = showProgressBar(transform.position, m_RespawnTime, true);
        Invoke("respawnResource", m_RespawnTime);
    }

    protected void stopRespawn()
    {
        CancelInvoke("respawnResource");
        if (m_RespawnBar != null)
        {
            Destroy(m_RespawnBar);
            m_RespawnBar = null;
        }
    }

    /// <summary>
    /// The resource appears, waiting (dead) to be collected, and the stand glows.
    /// </summary>
    protected virtual void respawnResource()
    {
        m_RespawnBar = null;
        if (m_GenResObject == null)
        {
            return;
        }
        switchGeneratedResource();
        m_GenResObject.makeDead();
        StartCoroutine(startGlowEvent());
    }

    /// <summary>
    /// Shows the resource object to produce; a stand of one resource always has the same one.
    /// </summary>
    protected virtual void switchGeneratedResource()
    {
        m_GenResObject.gameObject.SetActive(true);
    }

    protected virtual IEnumerator startGlowEvent()
    {
        if (IsGlowEvent)
        {
            removeGlowEvent();
            yield return new WaitForSeconds(0.01f);
        }
        IsGlowEvent = true;
        iTween.ColorTo(gameObject, GLOW_PARAMS);
        Invoke("removeGlowEvent", 4 * GLOW_TIME);
    }

    protected virtual void removeGlowEvent()
    {
        CancelInvoke("removeGlowEvent");
        IsGlowEvent = false;
        iTween.Stop(gameObject, "color");
        if (renderer != null)
        {
            renderer.material.color = Color.white;
        }
    }
}

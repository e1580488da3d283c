/*
 * Stands in on the field for a moving creature. Its liveness is the FakeDead flag rather than
 * obstacle state, updatePosition drags it and any chain marker to the controlling creature, and
 * clearFieldLock detaches it from its field.
 */
using UnityEngine;

public class ObstacleCreatureFake : Obstacle
{

    //<fields>
    private bool m_FakeDead;
    protected bool m_IsLockedToField;
    //</fields>


    //<properties>
    public bool FakeDead
    {
        get
        {
            return m_FakeDead;
        }
        set
        {
            m_FakeDead = value;
        }
    }
    //</properties>

    //<methods>
    protected override void Awake()
    {
        base.Awake();
        m_FakeDead = false;
        m_IsLockedToField = true;
    }

    public void updatePosition()
    {
        transform.position = m_ControllingCreature.transform.position;
        if (m_ChainTick != null)
        {
            m_ChainTick.transform.position = transform.position;
        }
    }

    public void clearFieldLock()
    {
        // The flag turns later calls into no-ops, so RemoveObject runs at most once for this
        // object.
        if (m_IsLockedToField)
        {
            m_IsLockedToField = false;
            ParentField.RemoveObject(this);
        }
    }

    public override bool isDead()
    {
        return m_FakeDead;
    }
    //</methods>


}

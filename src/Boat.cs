using UnityEngine;

/// <summary>
/// A pier's boat: hidden until the pier spawns it, then it carries walkers across the water between its dock field and
/// its landing field.
/// </summary>
public class Boat : MonoBehaviour
{
    public Field m_Dock;
    public Field m_Landing;
    public float m_FadeTime = 1f;

    private bool m_Spawned;

    private void Awake()
    {
        Utils.SetVisible(gameObject, m_Spawned);
    }

    private void Start()
    {
        if (m_Dock != null && m_Landing != null)
        {
            m_Dock.AddCrossing(this);
            m_Landing.AddCrossing(this);
        }
    }

    public bool isSpawned()
    {
        return m_Spawned;
    }

    /// <summary>
    /// Shows the boat and opens the crossing; unless dontMakeReachable, the far shore becomes reachable at once when the
    /// dock is.
    /// </summary>
    public void spawnBoat(bool dontMakeReachable)
    {
        m_Spawned = true;
        Utils.SetVisible(gameObject, true);
        iTween.FadeTo(gameObject, 0f, 0f);
        iTween.FadeTo(gameObject, 1f, m_FadeTime);
        Field.ReachabilityChanged();
        if (!dontMakeReachable && m_Dock != null && m_Landing != null && m_Dock.IsReachable)
        {
            m_Landing.makeReachable(null);
        }
    }
}

using UnityEngine;

/// <summary>
/// A pump's water run: restartSpawn lets the water flow for m_SpawnTime seconds (its particle effect plays meanwhile),
/// then every registered end delegate is called.
/// </summary>
public class WaterSpawner : MonoBehaviour
{
    public delegate void OnWaterSpawnEndDelegate();

    public float m_SpawnTime = 3f;

    private OnWaterSpawnEndDelegate m_OnWaterSpawnEnd;
    private ParticleSystem m_Effect;

    private void Awake()
    {
        m_Effect = GetComponentInChildren<ParticleSystem>();
        DynamicFields fields = GetComponent<DynamicFields>();
        if (fields != null && fields.HasField("spawntime"))
        {
            m_SpawnTime = Utils.ToFloat(fields.GetValue("spawntime"));
        }
    }

    public void RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEndDelegate d)
    {
        m_OnWaterSpawnEnd += d;
    }

    /// <summary>
    /// Starts a run, or starts the running one over.
    /// </summary>
    public void restartSpawn()
    {
        CancelInvoke("endSpawn");
        if (m_Effect != null)
        {
            m_Effect.Play();
        }
        Invoke("endSpawn", m_SpawnTime);
    }

    private void endSpawn()
    {
        if (m_Effect != null)
        {
            m_Effect.Stop();
        }
        if (m_OnWaterSpawnEnd != null)
        {
            m_OnWaterSpawnEnd();
        }
    }
}

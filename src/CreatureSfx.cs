using UnityEngine;

/// <summary>
/// A creature's own sound, played now and then at a random pause between Interval.x and
/// Interval.y seconds, while its owner calls Update.
/// </summary>
public class CreatureSfx
{
    public string SFX;
    public Vector2 Interval;

    private float m_NextTime = -1f;

    public void Update(Transform where)
    {
        if (string.IsNullOrEmpty(SFX)) {
            return;
        }
        if (m_NextTime >= 0f && Time.time >= m_NextTime) {
            Singleton<AudioManager>.Instance.PlayFX(SFX, where);
        }
        if (m_NextTime < 0f || Time.time >= m_NextTime) {
            m_NextTime = Time.time + Random.Range(Interval.x, Interval.y);
        }
    }
}

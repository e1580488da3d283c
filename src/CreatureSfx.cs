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
        if (string.IsNullOrEmpty(SFX) || Time.time < m_NextTime) {
            return;
        }
        if (m_NextTime >= 0f) {
            Singleton<AudioManager>.Instance.PlayFX(SFX, where);
        }
        m_NextTime = Time.time + Random.Range(Interval.x, Interval.y);
    }
}

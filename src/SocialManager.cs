using System.Collections.Generic;

/// <summary>
/// Stand-in for the platform's achievement service, which is not here: it keeps the reported
/// progress and the unlocked tiers of each achievement in memory.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
    private Dictionary<string, int> m_Progress = new Dictionary<string, int>();
    private HashSet<string> m_Unlocked = new HashSet<string>();

    public void ReportAchievement(string id, int amount)
    {
        m_Progress[id] = GetProgress(id) + amount;
    }

    public void UnlockAchievement(string id, int tier)
    {
        m_Unlocked.Add(id + tier.ToString());
    }

    public int GetProgress(string id)
    {
        int progress;
        return m_Progress.TryGetValue(id, out progress) ? progress : 0;
    }

    public bool IsUnlocked(string id, int tier)
    {
        return m_Unlocked.Contains(id + tier.ToString());
    }
}

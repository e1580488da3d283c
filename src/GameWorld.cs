using System;
using UnityEngine;

/// <summary>
/// Runs a level: it starts it (resources from the level table, the saved state, LevelStarted),
/// counts its time down and keeps the score; when the time is up it triggers OutroDialogue, then
/// LevelFinished. The level's modes come from the SpecialValue column ("CoinFrenzy", "ThiefMode",
/// "ExploraMode", space-separated).
/// </summary>
public class GameWorld : Singleton<GameWorld>
{
    private bool m_IsLevelStarted;
    private bool m_IsLevelFinished;
    private bool m_StartPending;
    private bool m_HasTimeLimit;
    private float m_TimeLeft;
    private int m_Score;

    public bool IsLevelStarted { get { return m_IsLevelStarted; } }
    public float TimeLeft { get { return m_TimeLeft; } }
    public int Score { get { return m_Score; } }

    public Demostand Demostand { get; set; }
    public bool PiersPresent { get; set; }
    public int CoinFrenzyTotalFriends { get; set; }
    public Worker ThiefModeWorker { get; set; }
    public bool TrophyAllowZeroTrophy { get; set; }
    public int TrophySwitchesBuilt { get; set; }
    public bool TrophySwitchesMade { get; set; }

    public bool CoinFrenzy { get { return HasSpecialValue("CoinFrenzy"); } }
    public bool ThiefMode { get { return HasSpecialValue("ThiefMode"); } }
    public bool ExploraMode { get { return HasSpecialValue("ExploraMode"); } }

    // The resource lists must exist before the creatures of the scene start and register.
    public override void Awake()
    {
        base.Awake();
        Singleton<ResourceManager>.Instance.Initialize();
    }

    private void Start()
    {
        ResourceManager resources = Singleton<ResourceManager>.Instance;
        foreach (ResFrame frame in FindObjectsOfType<ResFrame>())
            resources.InitializeResource(frame.m_ResourceType, frame);

        LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
        m_TimeLeft = level != null ? Utils.ToFloat(level.Time) : 0f;
        m_HasTimeLimit = m_TimeLeft > 0f;

        // The saved state is loaded once every object of the scene has run its Start.
        m_StartPending = true;
    }

    private void Update()
    {
        if (m_StartPending)
        {
            m_StartPending = false;
            Singleton<GameStateManager>.Instance.LoadLevelState();
            m_IsLevelStarted = true;
            Singleton<EventManager>.Instance.Trigger(GameEvent.LevelStarted);
            return;
        }

        if (!m_IsLevelStarted || !m_HasTimeLimit)
            return;

        m_TimeLeft -= Time.deltaTime;
        if (m_TimeLeft <= 0f)
            FinishLevel();
    }

    // The clock and the score are part of the level's saved state.
    public override string UniqueID
    {
        get { return "gameWorld"; }
    }

    public override void Save(StateContext ctx)
    {
        ctx["timeLeft"] = m_TimeLeft;
        ctx["score"] = m_Score;
    }

    public override void Load(StateContext ctx)
    {
        m_TimeLeft = Convert.ToSingle(ctx["timeLeft"]);
        m_Score = Convert.ToInt32(ctx["score"]);
    }

    // Signed seconds.
    public void ModifyTime(int seconds)
    {
        m_TimeLeft = Mathf.Max(0f, m_TimeLeft + seconds);
    }

    public void addToScore(int amount)
    {
        m_Score += amount;
    }

    private void FinishLevel()
    {
        if (m_IsLevelFinished)
            return;

        m_IsLevelFinished = true;
        m_IsLevelStarted = false;
        m_TimeLeft = 0f;
        EventManager events = Singleton<EventManager>.Instance;
        events.Trigger(GameEvent.OutroDialogue);
        events.Trigger(GameEvent.LevelFinished);
    }

    private bool HasSpecialValue(string mode)
    {
        LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
        if (level == null || string.IsNullOrEmpty(level.SpecialValue))
            return false;

        foreach (string value in level.SpecialValue.Split(' '))
        {
            if (string.Equals(value, mode, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }
}

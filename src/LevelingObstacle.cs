using System;

public class LevelingObstacle : Obstacle
{
	/// <summary>
	/// Current level, also used directly as the living frame index; the overlay frame is one above
	/// it.
	/// </summary>
	protected int m_level;
	protected string m_originalBalanceID;

	/// <summary>
	/// Start sets this to 0, so isDead returns false for any level of zero or more.
	/// </summary>
	protected int m_maxLevel;

	public int Level
	{
		get
		{
			return m_level;
		}
	}

	protected override void Start()
	{
		base.Start();
		m_level = 0;
		m_originalBalanceID = m_LevelObject.BalanceID;
		m_maxLevel = 0;
	}

	public override void Save(StateContext ctx)
	{
		ctx["level"] = m_level;
		base.Save(ctx);
	}

	public override void Load(StateContext ctx)
	{
		int savedLevel = Convert.ToInt32(ctx["level"]);
		// Only calls setLevel when the saved level differs, so the frame is not reset needlessly.
		if (m_level != savedLevel)
		{
			setLevel(savedLevel, false);
		}
		base.Load(ctx);
	}

	public override bool isDead()
	{
		return m_level < m_maxLevel;
	}

	public string getOriginalBalanceID()
	{
		return m_originalBalanceID;
	}

	protected override int getLivingOverlayFrame()
	{
		return m_level + 1;
	}

	protected override int getLivingFrame()
	{
		return m_level;
	}

	protected virtual void setLevel(int level, bool init)
	{
		m_level = level;
		SetFrame(getLivingFrame());
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		// A finished action from level 0 is not counted as an upgrade; every later one is.
		if (m_level > 0)
		{
			SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
			profileData.TrophyUpgradesCount++;
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealUpgrades", 1);
			// Tiers unlock only when the count hits exactly 1, 100 or 250, so 100 unlocks tier 2.
			switch (profileData.TrophyUpgradesCount)
			{
			case 1:
				profileData.UnlockTrophy("trophyRealUpgrades", 1);
				break;
			case 100:
				profileData.UnlockTrophy("trophyRealUpgrades", 2);
				break;
			case 250:
				profileData.UnlockTrophy("trophyRealUpgrades", 3);
				break;
			}
		}
		// Each finished action raises the level by one and updates the frame.
		setLevel(m_level + 1, false);
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A player's profile, kept by SaveManager in Saves/&lt;player&gt;.sav: villa money and upgrades,
/// trophy counters and unlocked trophies, and per-level data.
/// </summary>
[Serializable]
public class SaveData
{
    [Serializable]
    public class ProfileLevelData
    {
        public bool LevelUnlocked;
    }

    // Set only by the gold profile, which needs a debug build.
    public bool FullAcess;

    public int VillaMoneyAmount;
    public bool VillaTutorialSeen;
    public bool VillaFirstTime;

    public int TrophyUpgradesCount;
    public int TrophyPlantCount;
    public int TrophyWateringCount;
    public int TrophyResourceCount;
    public int TrophyAnimalCount;
    public int TrophySwitcherCount;
    public int TrophyTrader;
    public int TrophyVillaUpgrades;

    // Unlocked trophy tiers as name + tier, e.g. "trophyRealVilla1".
    public List<string> Trophies = new List<string>();
    // Bought villa upgrades as lower-case element name + level, e.g. "villaupfountain1".
    public List<string> Upgrades = new List<string>();
    public Dictionary<string, ProfileLevelData> Levels = new Dictionary<string, ProfileLevelData>();

    public ProfileLevelData GetLevelData(string levelName)
    {
        ProfileLevelData level;
        if (!Levels.TryGetValue(levelName, out level))
        {
            level = new ProfileLevelData();
            Levels.Add(levelName, level);
        }
        return level;
    }

    public void UnlockTrophy(string name, int tier)
    {
        string key = name + tier.ToString();
        if (!Trophies.Contains(key))
            Trophies.Add(key);
    }

    /// <summary>
    /// Ignores case. A name without a level ("villaUpSignBoard") is held when any level of that
    /// element is, so requirements can name the element.
    /// </summary>
    public bool HasUpgrade(string name)
    {
        foreach (string upgrade in Upgrades)
        {
            if (string.Equals(upgrade, name, StringComparison.OrdinalIgnoreCase))
                return true;
            if (upgrade.Length > name.Length && upgrade.StartsWith(name, StringComparison.OrdinalIgnoreCase)
                && upgrade.Substring(name.Length).All(char.IsDigit))
                return true;
        }
        return false;
    }

    public void AddUpgrade(string name)
    {
        if (!Upgrades.Contains(name))
            Upgrades.Add(name);
    }

    public void RemoveUpgrade(string name)
    {
        Upgrades.RemoveAll(u => string.Equals(u, name, StringComparison.OrdinalIgnoreCase));
    }
}

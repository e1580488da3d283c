/*
 * Checks that LevelManager, reached through Singleton<LevelManager>.Instance, takes its LevelID
 * from Host.LoadedLevelName and fills CurrentLevel from the matching row of its level table. It
 * also checks that a scene with no row, or a row with too few cells, gives null. Each test calls
 * Host.Reset before setting the name, because the manager reads the name when it is created.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tests share the stand-in engine's static scene, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelManagerTests
{
    [Fact]
    public void AwakeFillsCurrentLevelFromTheLoadedLevelsRow()
    {
        Host.Reset();
        Host.LoadedLevelName = "a01";

        // The first Instance access creates the manager, and its Awake reads Host.LoadedLevelName,
        // so the name must be set before this line.
        LevelManager manager = Singleton<LevelManager>.Instance;
        LevelManager.LevelData level = manager.CurrentLevel;

        Assert.Equal("a01", manager.LevelID);
        Assert.NotNull(level);
        Assert.Equal(1, level.Soundtrack);
        Assert.Equal("jill", level.Head);
        Assert.Equal("amb_garden", level.Ambient);
        Assert.Equal("180", level.Time);
        Assert.Equal("120", level.Expert);
        // Goal holds five slots here, and the unused ones read as empty strings, not null.
        Assert.Equal(new[] { "collect Wood 5", "plant PotA 1", "", "", "" }, level.Goal);
        Assert.Equal("", level.BonusDesignGoal);
        Assert.Equal("", level.SpecialValue);
        // The mana values are checked in the order Wood, Seed, Tool, Rock, Cash, Water;
        // ResourceTests reads the same start values as 2, 3, 5, 0, 10 in its Tool, Seed, Wood,
        // Rock, Cash order.
        Assert.Equal(new[] { 5, 3, 2, 0, 10, 0 },
            new[] { level.WoodMana, level.SeedMana, level.ToolMana, level.RockMana, level.CashMana, level.WaterMana });
        Assert.Equal("worker", level.DefaultCreature);
        Assert.Equal("", level.Prev);
        Assert.Equal("a02", level.Next);
        Assert.Equal(2, level.VanLev);
        Assert.Equal(new[] { "A", "B" }, level.VanCharacters);
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 },
            new[] { level.WoodStandLev, level.SeedStandLev, level.ToolStandLev, level.RockStandLev, level.CashStandLev, level.WaterStandLev });
        Assert.Equal(0, level.PierLev);
        Assert.Equal(0, level.GeneralStandLev);
        Assert.Equal("PotA 2", level.AvailablePlants);
        Assert.Equal(0, level.BlankStandLev);
        Assert.Equal("", level.UnlockedBonuses);
        Assert.True(level.HasWater);
        Assert.Equal("0.5", level.WaterBlend);
        Assert.Equal("0.1 0", level.WaterPan);
        Assert.Equal("64", level.WaterTileSize);
        Assert.Equal("1", level.WaterAnimationSpeed);
        // The reward thresholds are parsed as floats, so fractions such as 60.5 and 120.25 come
        // through intact.
        Assert.Equal(60.5f, level.RewardBronze);
        Assert.Equal(90f, level.RewardSilver);
        Assert.Equal(120.25f, level.RewardGold);
        Assert.Equal(50, level.RewardBonus);
        Assert.Equal(1500, level.DevScore);
        Assert.Equal("intro_a01", level.IntroDialogue);
        Assert.Equal("outro_a01", level.OutroDialogue);
        Assert.Equal(0, level.VandalsMaxCount);
        Assert.True(level.HappyEnd);
    }

    [Fact]
    public void ASceneWithNoRowLeavesCurrentLevelNull()
    {
        Host.Reset();
        Host.LoadedLevelName = "levelMenu";

        LevelManager manager = Singleton<LevelManager>.Instance;

        Assert.Equal("levelMenu", manager.LevelID);
        // levelMenu has no row, so CurrentLevel stays null while LevelID still echoes the scene
        // name.
        Assert.Null(manager.CurrentLevel);

        // A row cut short of the 49 cells read is skipped, not read past its end.
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "short.txt"), "key\nshort" + new string('\t', 44));
        // The file holds a header line and then "short" followed by 44 tabs, which is 45 cells,
        // four fewer than 49, so getLevelData returns null.
        Assert.Null(new ShortRows().getLevelData("short"));
    }

    /// <summary>
    /// Setting the protected _source makes this instance read the short.txt file written just
    /// above.
    /// </summary>
    class ShortRows : LevelManager { public ShortRows() { _source = "short"; } }
}

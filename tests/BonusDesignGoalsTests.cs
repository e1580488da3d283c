/*
 * Checks the bonus design goal result of a level, read through BonusDesignGoals.CurrentResult, as
 * plant slots are planted, grown and changed. The a02 test plants real pots through the choice
 * menu and waits for growth. The e09/e10 test builds 24 planted slots, writes GrownLevel and the
 * FrameAssist frame directly, and switches Host.LoadedLevelName to test other levels' rules on the
 * same plants.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BonusDesignGoalsTests
{
    // Level a02's rule stays Neutral until its three pots are planted, then is Complete for types 2, 1, 2.
    [Fact]
    public void ALevelsRuleIsNeutralUntilAllSlotsArePlantedThenComplete()
    {
        TestScene.Begin("a02");
        Plant[] p = new Plant[3];
        // The callback adds two more pots on side fields 3 and 4, offset -50, so the level's own
        // plant is p[0] and the rule sees three slots.
        TestScene.A01 a = TestScene.BuildA01(l =>
        {
            p[0] = l.Plant;
            for (int i = 1; i < 3; i++)
            {
                l.Side(i + 2, -50);
                p[i] = TestScene.Obj<Plant>("PotAPlant" + (i + 1), new Vector3(100 + i * 50, -52, 0), "PotAPlant");
            }
        });
        Assert.Equal(BonusResult.Neutral, BonusDesignGoals.CurrentResult());

        int[] types = { 2, 1, 2 };
        for (int i = 0; i < 3; i++)
        {
            // Choose takes a zero-based option, so type 2 is option 1 and type 1 is option 0.
            a.Choose(p[i], types[i] - 1);
            Host.Advance(0.2f);
        }
        TestScene.RunUntil(() => p[0].GrownLevel == 2);
        // One grown pot is not enough: the other two are still growing, so the rule must stay
        // Neutral.
        Assert.Equal(BonusResult.Neutral, BonusDesignGoals.CurrentResult());
        TestScene.RunUntil(() => p[2].GrownLevel == 2, 30);
        // The pot given type 1 reports PlantType PotAPlant1, showing the option index maps to the
        // type in the name.
        Assert.Equal("PotAPlant1", p[1].PlantType);
        Assert.Equal(BonusResult.Complete, BonusDesignGoals.CurrentResult());
        Assert.Empty(Host.Errors);
    }

    // bd_e09 wants every slot of its four rows at one type: any slot off gives Fail, an unplanted slot Neutral; a level with no rule is Neutral.
    [Fact]
    public void E09FailsForAnySlotOffAndANoRuleLevelIsNeutral()
    {
        TestScene.Begin("e09");
        Dictionary<string, Plant> p = new Dictionary<string, Plant>();
        string[] rows = { "PotE", "BedE", "WaterE", "SpecialE" };
        int[] want = { 2, 2, 1, 1 };
        for (int r = 0; r < 4; r++)
            for (int i = 1; i <= 6; i++)
                p[rows[r] + i] = TestScene.Obj<Plant>(rows[r] + "Plant" + i, new Vector3(i * 40, r * 40, 0), rows[r] + "Plant", 1);
        Host.Frame();
        for (int r = 0; r < 4; r++)
            for (int i = 1; i <= 6; i++)
                p[rows[r] + i].GrownLevel = want[r];
        Assert.Equal(BonusResult.Complete, BonusDesignGoals.CurrentResult());

        foreach (string slot in new[] { "PotE1", "BedE6", "WaterE3", "SpecialE2" })
        {
            int level = p[slot].GrownLevel;
            // 3 - level swaps 1 and 2, so exactly one slot is off and the rule fails.
            p[slot].GrownLevel = 3 - level;
            Assert.Equal(BonusResult.Fail, BonusDesignGoals.CurrentResult());
            // Unplanting that same wrong slot gives Neutral, so an unplanted slot outranks a wrong
            // one; restoring frame and level returns the row to its wanted type.
            p[slot].GetComponent<FrameAssist>().Frame = 0;
            Assert.Equal(BonusResult.Neutral, BonusDesignGoals.CurrentResult());
            p[slot].GetComponent<FrameAssist>().Frame = 1;
            p[slot].GrownLevel = level;
        }
        Assert.Equal(BonusResult.Complete, BonusDesignGoals.CurrentResult());
        // PotE1 is now wrong for e09, but a01 has no rule, so the result is Neutral regardless.
        p["PotE1"].GrownLevel = 1;
        Host.LoadedLevelName = "a01";
        Assert.Equal(BonusResult.Neutral, BonusDesignGoals.CurrentResult());

        // bd_e10 on water and special slots 1-4: Complete only with the named types in slots 1-2 or 3-4 of both rows.
        Host.LoadedLevelName = "e10";
        // Water and special slots all hold 1 here, matching none of e10's pairs, so it fails;
        // PotE1 still at 1 does not matter since e10 reads only water and special slots.
        Assert.Equal(BonusResult.Fail, BonusDesignGoals.CurrentResult());
        foreach (string slot in new[] { "WaterE3", "WaterE4", "SpecialE3", "SpecialE4" })
            p[slot].GrownLevel = slot[0] == 'W' ? 3 : 2;
        Assert.Equal(BonusResult.Complete, BonusDesignGoals.CurrentResult());
        Assert.Empty(Host.Errors);
    }
}

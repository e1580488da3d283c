/*
 * Exercises ResourceManager in the a01 level. StartLevel creates a GameWorld, sets up the resource
 * frames with TestScene.ResFrames, and runs a frame so the counts are filled from the level row.
 * The five-slot arrays given to AddResources, SubtractAllResources, CheckResources and
 * TestScene.Counts use the order Tool, Seed, Wood, Rock, Cash, as the start values 2, 3, 5, 0, 10
 * show. Results are read back from counts, the Res label TextMeshes, the resourceIndicator
 * objects, profile trophies, SocialManager progress, AudioManager, and GameWorld time and score.
 * The last test turns to human resources and findBestCreatures.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ResourceTests
{
    static ResourceManager StartLevel()
    {
        new GameObject("GameWorld").AddComponent<GameWorld>();
        TestScene.ResFrames();
        Host.Frame();
        return ResourceManager.Instance;
    }

    static TextMesh Label(ResourceType type)
    {
        // Each resource frame is a GameObject named Res plus the type name, and its count label is
        // a child TextMesh.
        return GameObject.Find("Res" + type).GetComponentInChildren<TextMesh>();
    }

    static string Indicator(string resource)
    {
        // Gain and loss pop-ups are named resourceIndicator plus the resource name, and null means
        // no pop-up was shown.
        GameObject go = GameObject.Find("resourceIndicator" + resource);
        return go ? go.GetComponent<TextMesh>().text : null;
    }

    // A level start fills the counts from the level row; gains raise counts, labels and Gathered and show at the source
    [Fact]
    public void LevelStartShowsTheLevelsResourcesAndGainsAddToThem()
    {
        TestScene.Begin("a01");
        ResourceManager rm = StartLevel();
        // These are Tool 2, Seed 3, Wood 5, Rock 0 and Cash 10, taken from the a01 row's ToolMana,
        // SeedMana, WoodMana, RockMana and CashMana.
        Assert.Equal(new[] { 2, 3, 5, 0, 10 }, TestScene.Counts());
        Assert.Equal("5", Label(ResourceType.Wood).text);
        Assert.Equal("10", Label(ResourceType.Cash).text);
        new GameObject("IngameMenu").AddComponent<IngameMenu>();
        GameObject pile = TestScene.Sprite("Pile", new Vector3(40, 0, 0));
        // This adds 2 wood, 1 rock and 3 cash with the pile as source. Wood goes from 5 to 7, Rock
        // from 0 to 1 and Cash from 10 to 13, and the profile's resource count rises by 2 + 1 + 3
        // = 6.
        rm.AddResources(new[] { 0, 0, 2, 1, 3 }, pile);
        Assert.Equal(new[] { 2, 3, 7, 1, 13 }, TestScene.Counts());
        Assert.Equal("7", Label(ResourceType.Wood).text);
        Assert.Equal("1", Label(ResourceType.Rock).text);
        Assert.Equal(2, rm.GetHumanGatheredResource(ResourceType.Wood));
        Assert.Equal(6, Singleton<SaveManager>.Instance.ProfileData.TrophyResourceCount);
        Assert.Equal(6, Singleton<SocialManager>.Instance.GetProgress("trophyRealResources"));
        Assert.True(Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_gain"));
        Assert.True(Singleton<AudioManager>.Instance.IsPlayingFX("g_resource_cash_gain"));
        // Tool gained 0, and no indicator appears for it.
        Assert.Equal("+2 Wood", Indicator("Wood"));
        Assert.Equal("+3 Cash", Indicator("Cash"));
        Assert.Null(Indicator("Tool"));
        Assert.Empty(Host.Errors);
    }

    // the resource trophy tiers at 100, 1000 and 10000 gathered in the profile, and the 250 challenge of one kind (not cash)
    [Fact]
    public void TrophiesUnlockAtTheirThresholds()
    {
        TestScene.Begin("a01");
        ResourceManager rm = StartLevel();
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        SocialManager social = Singleton<SocialManager>.Instance;
        // The profile count starts at 0 after Begin, so 99 stays under the 100 tier.
        rm.AddResources(new[] { 0, 0, 0, 0, 99 });
        Assert.False(social.IsUnlocked("trophyRealResources", 1));
        // 99 + 150 = 249 passes the 100 tier. Cash stock is now 10 + 99 + 150 = 259, yet there is
        // still no 250 challenge, because cash does not count for it.
        rm.AddResources(new[] { 0, 0, 0, 0, 150 });
        Assert.Contains("trophyRealResources1", profile.Trophies);
        Assert.True(social.IsUnlocked("trophyRealResources", 1));
        Assert.DoesNotContain("trophyRealChal250Res3", profile.Trophies);
        // The count is preset to 995 so that 245 more makes 1240, past the 1000 tier. Wood stock
        // becomes 5 + 245 = 250, which meets the 250 challenge.
        profile.TrophyResourceCount = 995;
        rm.AddResources(new[] { 0, 0, 245, 0, 0 });
        Assert.Contains("trophyRealResources2", profile.Trophies);
        Assert.True(social.IsUnlocked("trophyRealResources", 2));
        Assert.False(social.IsUnlocked("trophyRealResources", 3));
        Assert.Contains("trophyRealChal250Res3", profile.Trophies);
        Assert.True(social.IsUnlocked("trophyRealChal250Res", 3));
        // 9999 + 1 reaches exactly 10000, the third tier.
        profile.TrophyResourceCount = 9999;
        rm.AddResources(new[] { 1, 0, 0, 0, 0 });
        Assert.Contains("trophyRealResources3", profile.Trophies);
        Assert.True(social.IsUnlocked("trophyRealResources", 3));
        Assert.Empty(Host.Errors);
    }

    // costs are paid and given back by reverse; all four kinds at 0 unlock the zero challenge only after 15 were in stock
    [Fact]
    public void SubtractionReverseAndTheZeroResourcesChallenge()
    {
        TestScene.Begin("a01");
        ResourceManager rm = StartLevel();
        new GameObject("IngameMenu").AddComponent<IngameMenu>();
        GameObject plant = TestScene.Sprite("Plant", Vector3.zero);
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        // Costs are negative amounts in the same Tool, Seed, Wood, Rock, Cash order. Slot 1 of the
        // second array takes 30 from the level time.
        int[] all = { -2, -3, -5, 0, -4 };
        int[] time = { 0, -30, 0, 0, 0 };
        // Paying these from 2, 3, 5, 0, 10 leaves 0, 0, 0, 0, 6, and TimeLeft drops from 180 to
        // 150. All four non-cash kinds are now 0, but they only ever held 2 + 3 + 5 + 0 = 10,
        // under 15, so there is no zero trophy.
        rm.SubtractAllResources(all, time, false, plant);
        Assert.Equal(new[] { 0, 0, 0, 0, 6 }, TestScene.Counts());
        Assert.Equal(150f, GameWorld.Instance.TimeLeft, 1);
        Assert.Equal("-5 Wood", Indicator("Wood"));
        Assert.Equal("0", Label(ResourceType.Seed).text);
        Assert.DoesNotContain("trophyRealChalZeroRes3", profile.Trophies);
        Host.Advance(2);
        // The true flag reverses the same costs, so the counts return to their start values and
        // the 30 seconds come back. After the 2 seconds advanced, TimeLeft is 180 - 2 = 178.
        rm.SubtractAllResources(all, time, true, plant);
        Assert.Equal(new[] { 2, 3, 5, 0, 10 }, TestScene.Counts());
        Assert.Equal(178f, GameWorld.Instance.TimeLeft, 0);
        Assert.Equal("+5 Wood", Indicator("Wood"));
        // 5 rock brings the four kinds to 2 + 3 + 5 + 5 = 15, which turns on
        // TrophyAllowZeroTrophy.
        rm.AddResources(new[] { 0, 0, 0, 5, 0 });
        Assert.True(GameWorld.Instance.TrophyAllowZeroTrophy);
        // This payment leaves 1 rock, so not all four kinds are 0 yet. Taking that single rock
        // next makes them all 0 and unlocks the trophy.
        rm.SubtractAllResources(new[] { -2, -3, -5, -4, 0 }, new int[5], false);
        Assert.DoesNotContain("trophyRealChalZeroRes3", profile.Trophies);
        rm.SubtractAllResources(new[] { 0, 0, 0, -1, 0 }, new int[5], false);
        Assert.Contains("trophyRealChalZeroRes3", profile.Trophies);
        Assert.True(Singleton<SocialManager>.Instance.IsUnlocked("trophyRealChalZeroRes", 3));
        Assert.Empty(Host.Errors);
    }

    // special gains: cash to the Cash count, time to the level time, score to the score, TNT to the Demostand and back; GetSpecialResource reads each back
    [Fact]
    public void SpecialResourcesGoWhereTheyBelong()
    {
        TestScene.Begin("a01");
        ResourceManager rm = StartLevel();
        new GameObject("IngameMenu").AddComponent<IngameMenu>();
        // The stand is placed on a field, and a frame is run before any TNT is added.
        TestScene.Field("StandField", 0, 0);
        Demostand stand = TestScene.DemoStand(Vector3.zero, 0);
        Host.Frame();
        GameObject source = TestScene.Sprite("Chest", new Vector3(80, 0, 0));
        float time = GameWorld.Instance.TimeLeft;
        // In the special array slot 4 is cash, which raises both the Cash count (10 to 17) and
        // gathered Cash but leaves the time alone. Slot 1 is time, slot 0 is score and slot 2 is
        // TNT.
        rm.AddSpecialResources(new[] { 0, 0, 0, 0, 7 }, source);
        Assert.Equal(17, rm.GetResource(ResourceType.Cash));
        Assert.Equal(7, rm.GetHumanGatheredResource(ResourceType.Cash));
        Assert.Equal("+7 Cash", Indicator("Cash"));
        Assert.Equal(time, GameWorld.Instance.TimeLeft);
        rm.AddSpecialResources(new[] { 0, 20, 0, 0, 0 }, source);
        Assert.Equal(time + 20, GameWorld.Instance.TimeLeft);
        Assert.Equal("+20 Time", Indicator("Time"));
        rm.AddSpecialResources(new[] { 50, 0, 0, 0, 0 }, source);
        Assert.Equal(50, GameWorld.Instance.Score);
        rm.AddSpecialResources(new[] { 0, 0, 3, 0, 0 }, source);
        // The stand's child TextMesh shows the TNT it holds: 3 after the gain, 1 after paying 2,
        // and 3 again once that payment is reversed.
        TextMesh counter = stand.GetComponentInChildren<TextMesh>();
        Assert.Equal("3", counter.text);
        // GetSpecialResource returns the time as a truncated int.
        Assert.Equal(new[] { 50, (int)(time + 20), 3, 17 }, new[] { rm.GetSpecialResource(SpecialResourceType.Score),
            rm.GetSpecialResource(SpecialResourceType.Time), rm.GetSpecialResource(SpecialResourceType.TNT), rm.GetSpecialResource(SpecialResourceType.Cash) });
        // With an all-zero normal cost array, only the TNT slot of the special array is paid, and
        // Cash stays 17 throughout.
        rm.SubtractAllResources(new int[5], new[] { 0, 0, -2, 0, 0 }, false);
        Assert.Equal("1", counter.text);
        rm.SubtractAllResources(new int[5], new[] { 0, 0, -2, 0, 0 }, true);
        Assert.Equal("3", counter.text);
        Assert.Equal(17, rm.GetResource(ResourceType.Cash));
        Assert.Empty(Host.Errors);
    }

    // a failed check makes the missing resources' frames blink until the next check; the subtitle names the first missing one
    [Fact]
    public void CheckResourcesBlinksWhatIsMissing()
    {
        TestScene.Begin("a01");
        ResourceManager rm = StartLevel();
        Renderer seed = Label(ResourceType.Seed).renderer, wood = Label(ResourceType.Wood).renderer;
        // Seed 3 covers -3 and wood 5 covers -5. The positive 5 in the tool slot is not a cost, so
        // the check passes and no subtitle is given.
        Assert.True(rm.CheckResources(new[] { 5, -3, -5, 0, 0 }));
        Assert.Equal(IngameSubtitles.SubtitleType.None, rm.GetMissingResourceSubtitleType(new[] { 5, -3, -5, 0, 0 }));
        // Seed 3 cannot cover -4, so the seed label's renderer goes off at once. Wood is fully
        // covered and stays on.
        Assert.False(rm.CheckResources(new[] { 0, -4, -5, 0, 0 }));
        Assert.False(seed.enabled);
        Assert.True(wood.enabled);
        // The seed renderer is on again after 0.3 seconds and off after another 0.25, so it keeps
        // toggling while the shortfall stands.
        Host.Advance(0.3f);
        Assert.True(seed.enabled);
        Host.Advance(0.25f);
        Assert.False(seed.enabled);
        // The subtitle names the first missing kind in array order. Seed comes before wood in the
        // first call, tool (2 < 3) before seed and cash in the second, and cash (10 < 11) is the
        // only one in the third.
        Assert.Equal(IngameSubtitles.SubtitleType.NoSeed, rm.GetMissingResourceSubtitleType(new[] { 0, -4, -6, 0, 0 }));
        Assert.Equal(IngameSubtitles.SubtitleType.NoTool, rm.GetMissingResourceSubtitleType(new[] { -3, -4, 0, 0, -11 }));
        Assert.Equal(IngameSubtitles.SubtitleType.NoCash, rm.GetMissingResourceSubtitleType(new[] { 0, 0, 0, 0, -11 }));
        // A passing check stops the blinking and leaves the seed renderer on, still on a second
        // later.
        Assert.True(rm.CheckResources(new[] { 0, -1, 0, 0, 0 }));
        Assert.True(seed.enabled);
        Host.Advance(1);
        Assert.True(seed.enabled);
        // With false as the second argument, the failed rock check starts no blink, so the rock
        // label stays visible.
        Assert.False(rm.CheckResources(new[] { 0, 0, 0, -1, 0 }, false));
        Assert.True(Label(ResourceType.Rock).renderer.enabled);
        Assert.Empty(Host.Errors);
    }

    // creatures are numbered per type; findBestCreatures gives the free ones nearest by path, books them and skips busy and dazed ones
    [Fact]
    public void FindBestCreaturesPicksTheNearestFreeByPath()
    {
        TestScene.Begin("a01");
        ResourceManager rm = StartLevel();
        // The links are T-A-D and B-C-T. By path, A is 100 from T, B is 100 + about 116.6 = 216.6
        // even though it is only 60 away in a straight line, D is 200 + 100 = 300, and T itself is
        // 0.
        Field t = TestScene.Field("T", 0, 0), a = TestScene.Field("A", 100, 0), b = TestScene.Field("B", 0, 60),
            c = TestScene.Field("C", -100, 60), d = TestScene.Field("D", 300, 0);
        TestScene.Link(t, a);
        TestScene.Link(a, d);
        TestScene.Link(b, c);
        TestScene.Link(c, t);
        Obstacle target = TestScene.Obj<Obstacle>("Target", new Vector3(0, 0, 0), "woodRes");
        Worker[] w = new Worker[4];
        Field[] at = { a, b, d, t };
        for (int i = 0; i < 4; i++)
        {
            w[i] = TestScene.Sprite("W" + i, at[i].transform.position, 10, 20).AddComponent<Worker>();
            rm.AddHumanResource(HumanResourceType.Worker, w[i]);
            // CreatureId counts up from 1 within the Worker type.
            Assert.Equal(i + 1, w[i].CreatureId);
        }
        // No Waterguy is registered yet, so the check for one fails. After the add below, the
        // count is 1.
        Assert.False(rm.CheckHumanResource(HumanResourceType.Waterguy, 1));
        rm.AddHumanResource(HumanResourceType.Waterguy, TestScene.Sprite("Water", new Vector3(0, 60, 0)).AddComponent<Waterguy>());
        Assert.Equal(1, rm.GetHumanResourceCount(HumanResourceType.Waterguy));
        Assert.True(rm.CheckHumanResource(HumanResourceType.Worker, 4));
        Assert.False(rm.CheckHumanResource(HumanResourceType.Worker, 5));
        Host.Frame();
        // Dazing the worker standing on T keeps the nearest creature out of the following searches
        // until the daze ends.
        w[3].StartCoroutine(w[3].Daze(null));
        List<CreatureBase> found;
        // One worker is wanted. w0 at 100 wins over w1, which is nearer in a straight line but
        // 216.6 away by path, and w0 is booked as Busy.
        rm.findBestCreatures(HumanResourceType.Worker, 1, target, out found);
        Assert.Equal(new CreatureBase[] { w[0] }, found);
        Assert.True(w[0].Busy);
        // Asking for 5 returns only the two still free, in distance order: w1, then w2 at 300. w0
        // is already booked and w3 is dazed.
        rm.findBestCreatures(HumanResourceType.Worker, 5, target, out found);
        Assert.Equal(new CreatureBase[] { w[1], w[2] }, found);
        Assert.True(w[1].Busy && w[2].Busy);
        Assert.Equal(300f, w[2].CachedDistanceToTarget, 1);
        // Clearing the cached path releases w0's booking. Three seconds later w3's daze is over,
        // so the search returns w3 at distance 0, then w0.
        w[0].clearCachedPath();
        Assert.False(w[0].Busy);
        Host.Advance(3);
        rm.findBestCreatures(HumanResourceType.Worker, 5, target, out found);
        Assert.Equal(new CreatureBase[] { w[3], w[0] }, found);
        Assert.Equal(0f, w[3].CachedDistanceToTarget);
        Assert.Empty(Host.Errors);
    }
}

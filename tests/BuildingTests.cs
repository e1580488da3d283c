/*
 * Checks each buildable object of the a01 test scene against clicks, costs, levels and trophies:
 * security and demo stands with their spawned workers, the TNT limit, the pier and its boats,
 * resource stands and the switch stand, the van, the trader, the storage, the pump and levers with
 * their gates. Small helpers place an object on a field, tap it and read back sprite visibility.
 * Each test builds the scene, acts through Host clicks and time steps, and ends by asserting
 * Host.Errors is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingTests
{
    static ResourceManager Res { get { return ResourceManager.Instance; } }
    static SaveData Profile { get { return Singleton<SaveManager>.Instance.ProfileData; } }

    // A level object standing on field f.
    static T Put<T>(Field f, string id, int frame = 0, params string[] kv) where T : Component
    {
        // The object is named after its type plus the field's name, and sits 2 units above the
        // field.
        return TestScene.Obj<T>(typeof(T).Name + f.name, f.transform.position + new Vector3(0, 2, 0), id, frame, kv);
    }

    /// <summary>
    /// The click goes 12 units above the object's position rather than at its origin.
    /// </summary>
    static void Tap(Component c) { Host.Click(c.transform.position + new Vector3(0, 12, 0)); }
    /// <summary>
    /// A 5 by 5 sprite far above the level, used as a build or upgrade icon whose visibility Shown
    /// can read.
    /// </summary>
    static GameObject Icon() { return TestScene.Sprite("icon", new Vector3(0, 500, 0), 5, 5); }
    /// <summary>
    /// Reads only the renderer's enabled flag, not whether the object is active.
    /// </summary>
    static bool Shown(GameObject go) { return go.renderer.enabled; }
    /// <summary>
    /// A name with no object fails with a null reference, since GameObject.Find returns null.
    /// </summary>
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    static T Home<T>(Field f, string id, int frame, GameObject prefab) where T : Creaturestand
    {
        T stand = Put<T>(f, id, frame);
        // The HomeObject makes the stand a home; spawned workers point at it through their Home.
        stand.gameObject.AddComponent<HomeObject>();
        stand.m_spawnPrefab = prefab;
        stand.m_BuildIcon = Icon();
        return stand;
    }

    static Demostand DemoStand(TestScene.A01 a)
    {
        // Frame 1 places the stand already built, on side field 2 at offset 50, spawning from a
        // DemoGuy prefab.
        return TestScene.DemoStand(a.Side(2, 50).transform.position, 1, TestScene.WorkerPrefab<Demoguy>("DemoGuy"));
    }

    // Creaturestand/Securitystand: a built stand's guard at neighbour 0, homed and counted; building one spawns another; happy end
    [Fact]
    public void SecuritystandsSpawnTheirGuards()
    {
        TestScene.A01 a = TestScene.StartA01();
        GameObject guard = TestScene.WorkerPrefab<Securityguard>("guard");
        Securitystand built = Home<Securitystand>(a.Side(2, 50), "securityStand", 1, guard);
        Securitystand empty = Home<Securitystand>(a.Side(4, 50), "securityStand", 0, guard);
        Host.Frame();
        // Spawned guards are named by type plus a running count, so the second one found below is
        // Securityguard2.
        Worker g1 = Find<Securityguard>("Securityguard1");
        // The built stand sits on side field 2, and its guard starts on road field 2.
        Assert.Equal(a.Road[2].transform.position, g1.transform.position);
        Assert.Same(built.GetComponent<HomeObject>(), g1.Home);
        Assert.True(g1.IsAtHome);
        // Only the built stand has spawned so far; the frame-0 stand waits with its build icon
        // shown.
        Assert.Equal(1, Res.GetHumanResourceCount(HumanResourceType.Securityguard));
        Assert.False(Shown(built.m_BuildIcon));
        Assert.True(Shown(empty.m_BuildIcon));

        Tap(empty);
        // Tapping the empty stand builds it: level 1, frame 1, a second guard homed there, and the
        // count rises to 2.
        TestScene.RunUntil(() => !empty.isDead());
        Assert.Equal(1, empty.Level);
        Assert.Equal(1, TestScene.Frame(empty));
        Assert.Same(empty.GetComponent<HomeObject>(), Find<Securityguard>("Securityguard2").Home);
        Assert.Equal(2, Res.GetHumanResourceCount(HumanResourceType.Securityguard));
        Assert.False(Shown(empty.m_BuildIcon));
        Assert.Equal(5, Res.GetResource(ResourceType.Cash));

        Assert.False(Shown(g1.gameObject));
        // Cutting 1000 from the clock and running one frame brings the hidden, at-home guard into
        // view.
        GameWorld.Instance.ModifyTime(-1000);
        Host.Frame();
        Assert.True(Shown(g1.gameObject));
        Assert.Empty(Host.Errors);
    }

    // Demostand: it is the world's stand, spawns DemoGuy1, and its counter shows the TNT its guy collects
    [Fact]
    public void TheDemostandCountsTheTntItsGuyCollects()
    {
        TestScene.A01 a = TestScene.StartA01();
        Demostand stand = DemoStand(a);
        Obstacle pile = Put<Obstacle>(a.Side(4, 50), "tntPile");
        Host.Frame();
        Assert.Same(stand, GameWorld.Instance.Demostand);
        Demoguy guy = Find<Demoguy>("DemoGuy1");
        Assert.Equal(1, Res.GetHumanResourceCount(HumanResourceType.Demoguy));

        Tap(pile);
        // The guy is sent at once, and the stand counts the pile's 3 TNT as coming before it is
        // collected.
        Assert.Same(pile, guy.TargetObj);
        Assert.Equal(3, stand.IsComming);
        TestScene.RunUntil(() => !pile.isDead());
        // Once collected, the 3 moves from coming to the counter text and the coming count drops
        // back to 0.
        Assert.Equal("3", stand.GetComponentInChildren<TextMesh>().text);
        Assert.Equal(0, stand.IsComming);
        Assert.Empty(Host.Errors);
    }

    // the TNT limit: held plus coming may not pass 5 (a click says MaxTNT); a withdrawal needs that many held
    [Fact]
    public void TheDemostandRefusesTntOverFiveAndWithdrawalsOverWhatItHolds()
    {
        TestScene.A01 a = TestScene.StartA01();
        Demostand stand = DemoStand(a);
        Obstacle pileA = Put<Obstacle>(a.Side(4, 50), "tntPile");
        Obstacle pileB = Put<Obstacle>(a.Side(4, -50), "tntPile");
        Obstacle pit = Put<Obstacle>(a.Side(2, -50), "tntPit");
        Obstacle pit2 = Put<Obstacle>(a.Side(5, 50), "tntPit");
        Host.Frame();
        TextMesh counter = stand.GetComponentInChildren<TextMesh>();

        Tap(pileA);
        // 3 coming plus pile B's 3 would be 6, over the limit of 5, so the second tap is refused
        // with MaxTNT and nothing is queued.
        Tap(pileB);
        Assert.Equal(IngameSubtitles.SubtitleType.MaxTNT, IngameMenu.Instance.CurrentSubtitle);
        Assert.False(pileB.Chained);
        Assert.Equal(3, stand.IsComming);
        TestScene.RunUntil(() => !pileA.isDead());
        Assert.Equal("3", counter.text);

        // The pit withdraws 2 of the 3 held, so the counter reads 1.
        Tap(pit);
        Assert.Equal("1", counter.text);
        // A second pit needs 2 but only 1 is held, so it is refused and the counter is unchanged.
        Tap(pit2);
        Assert.False(pit2.Chained);
        Assert.Equal("1", counter.text);
        // Now 1 held plus 3 coming is 4, within 5, so pile B is accepted and queued; its
        // collection brings the counter to 4 while pit 2 stays untouched.
        Tap(pileB);
        Assert.True(pileB.Chained);
        Assert.Equal(3, stand.IsComming);
        TestScene.RunUntil(() => !pileB.isDead());
        Assert.Equal("4", counter.text);
        Assert.True(pit2.isDead());
        Assert.Empty(Host.Errors);
    }

    // Pier, LevelingObstacle: built it lets creatures through with one boat; the upgrade to PierLev takes "pier2", a boat more, counts an upgrade
    [Fact]
    public void APierIsBuiltThenUpgradedToThePierLevel()
    {
        TestScene.A01 a = TestScene.StartA01();
        // PierLev 2 allows one upgrade after the build; wood is set so both steps can be paid: 10
        // to 7 for the build, then 7 to 2 for the upgrade.
        Singleton<LevelManager>.Instance.CurrentLevel.PierLev = 2;
        Res.ChangeResource(ResourceType.Wood, 10);
        Pier pier = Put<Pier>(a.Side(2, 50), "pier");
        pier.m_BuildIcon = Icon();
        pier.m_UpgradeIcon = Icon();
        // Each level spawns the next boat in this array: boat 0 on the build, boat 1 on the
        // upgrade.
        Boat[] boats = { new GameObject("Boat0").AddComponent<Boat>(), new GameObject("Boat1").AddComponent<Boat>() };
        pier.m_BoatBase = boats;
        Host.Frame();
        Assert.True(Shown(pier.m_BuildIcon));
        Assert.False(pier.isRunThrough());

        Tap(pier);
        TestScene.RunUntil(() => pier.Level == 1);
        Assert.Equal(1, TestScene.Frame(pier));
        Assert.True(pier.isRunThrough());
        Assert.True(boats[0].isSpawned());
        Assert.False(boats[1].isSpawned());
        Assert.False(Shown(pier.m_BuildIcon));
        Assert.True(Shown(pier.m_UpgradeIcon));
        // After the build the pier carries the balance entry for its next level, pier2.
        Assert.Equal("pier2", pier.ObjectLevelObject.BalanceID);
        Assert.Contains("trophyRealPier1", Profile.Trophies);
        Assert.Equal(0, Profile.TrophyUpgradesCount);
        Assert.Equal(7, Res.GetResource(ResourceType.Wood));

        // The upgrade takes the count from 99 to 100, which unlocks trophyRealUpgrades2 but not
        // trophyRealUpgrades1.
        Profile.TrophyUpgradesCount = 99;
        Tap(pier);
        TestScene.RunUntil(() => pier.Level == 2);
        Assert.Equal(2, TestScene.Frame(pier));
        // At the level cap the pier is no longer dead, so it offers no further action.
        Assert.False(pier.isDead());
        Assert.True(boats[1].isSpawned());
        Assert.False(Shown(pier.m_UpgradeIcon));
        Assert.Equal(2, Res.GetResource(ResourceType.Wood));
        Assert.Contains("trophyRealPier2", Profile.Trophies);
        Assert.Equal(100, Profile.TrophyUpgradesCount);
        Assert.Contains("trophyRealUpgrades2", Profile.Trophies);
        Assert.DoesNotContain("trophyRealUpgrades1", Profile.Trophies);
        Assert.Empty(Host.Errors);
    }

    // Stand: built by a click it produces its resource after the respawn time, glowing while it waits; collected, it produces again
    [Fact]
    public void AStandProducesItsResourceAgainAfterEachCollection()
    {
        TestScene.A01 a = TestScene.StartA01();
        Res.ChangeResource(ResourceType.Rock, 1);
        Obstacle res = Put<Obstacle>(a.Side(4, 50), "woodResStandOne", 1);
        // The respawntime of 2 s sets how long the stand takes to produce its resource, both after
        // the build and after each collection.
        Stand stand = Put<Stand>(a.Side(2, 50), "woodStand", 0, "respawntime", "2");
        stand.m_GeneratedResource = res.gameObject;
        Host.Frame();
        // The resource starts hidden; it appears only when the built stand produces it.
        Assert.False(res.gameObject.activeSelf);

        Tap(stand);
        TestScene.RunUntil(() => !stand.isDead());
        Assert.Equal(new[] { 0, 8 }, new[] { Res.GetResource(ResourceType.Rock), Res.GetResource(ResourceType.Cash) });
        // At 1.9 s the resource is still hidden; it appears shortly after.
        Host.Advance(1.9f);
        Assert.False(res.gameObject.activeSelf);
        TestScene.RunUntil(() => res.gameObject.activeSelf);
        Assert.True(res.isDead());
        // A tween runs on the stand when the resource appears and is gone 2.1 s later, leaving the
        // material white.
        Assert.NotNull(stand.GetComponent<iTween>());
        Host.Advance(2.1f);
        Assert.Null(stand.GetComponent<iTween>());
        Assert.Equal(Color.white, stand.renderer.material.color);

        Tap(res);
        TestScene.RunUntil(() => !res.isDead());
        Assert.Equal(6, Res.GetResource(ResourceType.Wood));
        // The collected resource returns after the 2 s respawn time: not yet at 1.9 s, back by 2.1
        // s, with the tween running again.
        Host.Advance(1.9f);
        Assert.False(res.isDead());
        Host.Advance(0.2f);
        Assert.True(res.isDead());
        Assert.NotNull(stand.GetComponent<iTween>());
        Assert.Empty(Host.Errors);
    }

    // A stand under the level's cap is dead again once built: the next click upgrades it, paying again
    [Fact]
    public void ABuiltStandIsUpgradedUpToItsLevelCap()
    {
        TestScene.A01 a = TestScene.StartA01();
        Singleton<LevelManager>.Instance.CurrentLevel.WoodStandLev = 2;
        // Rock is set to 2, one per level: after the second build step it is 0.
        Res.ChangeResource(ResourceType.Rock, 2);
        Stand stand = Put<Stand>(a.Side(2, 50), "woodStand");
        Host.Frame();
        Tap(stand);
        TestScene.RunUntil(() => stand.Level == 1);
        // Below the cap of 2 the stand is dead again after level 1, so the next tap upgrades it;
        // at level 2 it is no longer dead.
        Assert.True(stand.isDead());
        Tap(stand);
        TestScene.RunUntil(() => stand.Level == 2);
        Assert.False(stand.isDead());
        Assert.Equal(new[] { 0, 6 }, new[] { Res.GetResource(ResourceType.Rock), Res.GetResource(ResourceType.Cash) });
        Assert.Empty(Host.Errors);
    }

    // StandSwitch: a choice builds it and makes it switch; a later choice spins the wheel for free, counts, and the stand produces the chosen resource
    [Fact]
    public void AStandSwitchIsBuiltByAChoiceAndSwitchedByAnother()
    {
        TestScene.A01 a = TestScene.StartA01();
        Vector3 resAt = a.Side(4, 50).transform.position;
        // switchtypes lists the choices in menu order: button 0 is wood, button 1 is rock.
        StandSwitch stand = a.SwitchStand(a.Side(2, 50).transform.position + new Vector3(0, 2, 0), resAt, 0, "switchtypes", "wood rock", "respawntime", "2");
        // The four parts: wheel A, wheel B, the wheel animation and the switch icon.
        GameObject[] parts = { stand.m_SwitchWheelA, stand.m_SwitchWheelB, stand.m_SwitchWheelAnim, stand.m_SwitchIcon };
        Host.Frame();
        Assert.True(parts[0].activeSelf);

        Tap(stand);
        Host.Advance(0.2f);
        Host.Click(a.Menu.Buttons[1].transform.position);
        // Choosing rock builds the stand and takes its price in wood, leaving 4.
        Assert.Equal(4, Res.GetResource(ResourceType.Wood));
        TestScene.RunUntil(() => stand.Level == 1);
        Assert.Equal(1, GameWorld.Instance.TrophySwitchesBuilt);
        Assert.False(parts[0].activeSelf);
        Assert.True(parts[1].activeSelf);
        Obstacle rock = null;
        // The produced rock is the clone of res3; the loop polls until one exists, then expects it
        // ready to collect.
        TestScene.RunUntil(() => (rock = UnityEngine.Object.FindObjectsOfType<Obstacle>().FirstOrDefault(o => o.name == "res3(Clone)")) != null);
        Assert.True(rock.isDead());

        Profile.TrophySwitcherCount = 9;
        Tap(stand);
        Host.Advance(0.2f);
        // The current type's button is not clickable; choosing wood instead costs nothing, as wood
        // stays at 4.
        Assert.False(a.Menu.Buttons[1].Clickable);
        Host.Click(a.Menu.Buttons[0].transform.position);
        Assert.True(parts[2].activeSelf);
        // The switch count goes from 9 to 10, which unlocks trophyRealSwitches1.
        Assert.Equal(10, Profile.TrophySwitcherCount);
        Assert.Contains("trophyRealSwitches1", Profile.Trophies);
        Assert.Equal(4, Res.GetResource(ResourceType.Wood));
        // The wheel animation shows first; 0.6 s later wheel B is shown again.
        Host.Advance(0.6f);
        Assert.True(parts[1].activeSelf);

        Host.Click(rock.transform.position);
        // After the rock is collected, the next resource produced is the wood clone of res2, ready
        // to collect.
        TestScene.RunUntil(() => !rock.gameObject.activeSelf);
        Assert.Equal(1, Res.GetResource(ResourceType.Rock));
        GameObject wood = GameObject.Find("res2(Clone)");
        Assert.True(wood.GetComponent<Obstacle>().isDead());
        Assert.Empty(Host.Errors);
    }

    // Van: level frame+1 with one worker per level, heads in order; the upgrade to VanLev spawns the next head; happy end
    [Fact]
    public void TheVanIsUpgradedAndSpawnsTheNextHead()
    {
        TestScene.A01 a = TestScene.StartA01();
        Worker w1 = Find<Worker>("worker1");
        // The van's first worker uses the workerA sprite and the second the workerB sprite, in
        // spawn order.
        Assert.Equal("workerA", w1.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Res.GetHumanResourceCount(HumanResourceType.Worker));
        // At frame 0 the van already shows van2, the balance entry of its next level.
        Assert.Equal("van2", a.Van.ObjectLevelObject.BalanceID);
        Assert.Equal(0, TestScene.Frame(a.Van));

        Tap(a.Van);
        TestScene.RunUntil(() => !a.Van.isDead());
        Worker w2 = Find<Worker>("worker2");
        Assert.Equal("workerB", w2.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(2, Res.GetHumanResourceCount(HumanResourceType.Worker));
        Assert.Equal(1, TestScene.Frame(a.Van));
        Assert.Equal(5, Res.GetResource(ResourceType.Cash));
        Assert.Contains("trophyRealVan1", Profile.Trophies);

        TestScene.RunUntil(() => w1.IsAtHome && w2.IsAtHome);
        // With both workers home, cutting the clock sends exactly one of them out into view.
        GameWorld.Instance.ModifyTime(-1000);
        Host.Frame();
        Assert.Equal(1, new[] { w1, w2 }.Count(w => !w.IsAtHome && Shown(w.gameObject)));
        Assert.Empty(Host.Errors);
    }

    // the van's resource: every resgentime s the scarcest listed one (ties to the lower index), held back while a tutorial shows
    [Fact]
    public void TheVanGeneratesTheScarcestListedResource()
    {
        TestScene.Begin("a01");
        // resgentime 2 with three listed types, names in mixed case, exercises the van's
        // generation.
        TestScene.BuildA01(true, "resgentime", "2", "resgentypes", "seed Rock wood");
        Tutorial.Instance.ShowInfo("tut_villa_1");
        // While the tutorial is shown, 2.5 s passes with no rock generated.
        Host.Advance(2.5f);
        Assert.Equal(0, Res.GetResource(ResourceType.Rock));
        Host.Click(new Vector3(600, 600, 0));
        Assert.False(Tutorial.Instance.Shown);
        // The click dismisses the tutorial; the next 8 s gives four 2 s generation steps.
        Host.Advance(8f);
        Assert.Equal(new[] { 2, 4, 5, 3 }, TestScene.Counts().Take(4));
        Assert.Empty(Host.Errors);
    }

    // Trader: the first action makes it a trader; a trade pays "tradeio" over "tradetime" and counts; damage makes it unbuilt again
    [Fact]
    public void ATraderIsBuiltThenTradesByItsTradeio()
    {
        TestScene.A01 a = TestScene.StartA01();
        Res.ChangeResource(ResourceType.Wood, 7);
        // tradeio reads as pairs of resource and amount; here 5 wood is paid for 10 cash and 30 s
        // of time. tradetime is the work length in seconds.
        Trader trader = Put<Trader>(a.Side(2, 50), "trader", 0, "tradeio", "wood -5 cash 10 time 30", "tradetime", "1");
        trader.m_BuildIcon = Icon();
        Host.Frame();
        Tap(trader);
        // The first action turns the object into a trader, shown by its balance ID changing to
        // traderTrader.
        TestScene.RunUntil(() => trader.ObjectLevelObject.BalanceID == "traderTrader");
        Assert.Equal(new[] { 1, 5 }, new[] { Res.GetResource(ResourceType.Tool), Res.GetResource(ResourceType.Wood) });
        Assert.False(Shown(trader.m_BuildIcon));
        Assert.True(trader.isDead());

        float time = GameWorld.Instance.TimeLeft;
        Tap(trader);
        // The trade's 5 wood is paid on the tap, before any work.
        Assert.Equal(0, Res.GetResource(ResourceType.Wood));
        Worker w = Find<Worker>("worker1");
        TestScene.RunUntil(() => w.WorkInProgress);
        float start = Time.time;
        TestScene.RunUntil(() => Profile.TrophyTrader == 1);
        // The trade's work lasts about 1 s, matching tradetime, with 0.05 s allowed for frame
        // steps.
        Assert.InRange(Time.time - start, 0.95f, 1.05f);
        Assert.Equal(20, Res.GetResource(ResourceType.Cash));
        // Time left rose by the trade's 30 s, less the seconds spent walking and working, hence a
        // range of 25 to 30.
        Assert.InRange(GameWorld.Instance.TimeLeft - time, 25, 30);
        Assert.True(trader.isDead());
        Assert.True(trader.IsDamageable());

        // Damage returns the trader to its unbuilt form: plain trader ID, build icon shown, frame
        // 0, and no longer damageable.
        trader.DamageMe();
        Assert.Equal("trader", trader.ObjectLevelObject.BalanceID);
        Assert.True(Shown(trader.m_BuildIcon));
        Assert.Equal(0, TestScene.Frame(trader));
        Assert.False(trader.IsDamageable());
        Assert.Empty(Host.Errors);
    }

    // half price: a trade costs half, rounded up (wood -5 -> -3), gains stay; the tenth trade unlocks the trophy
    [Fact]
    public void UnderHalfPriceATradeCostsHalf()
    {
        TestScene.A01 a = TestScene.StartA01();
        Trader trader = Put<Trader>(a.Side(2, 50), "trader", 1, "tradeio", "wood -5 cash 10");
        Profile.TrophyTrader = 9;
        Host.Frame();
        // HalfPrice is static, so the finally block resets it even if an assertion fails and other
        // tests see full prices.
        BonusMenu.HalfPrice = true;
        try
        {
            Tap(trader);
            // The cost of 5 halves to 2.5 and rounds up to 3, so wood falls from 5 to 2; the cash
            // gain stays whole at 10.
            Assert.Equal(2, Res.GetResource(ResourceType.Wood));
            TestScene.RunUntil(() => Profile.TrophyTrader == 10);
        }
        finally
        {
            BonusMenu.HalfPrice = false;
        }
        Assert.Equal(20, Res.GetResource(ResourceType.Cash));
        Assert.Contains("trophyRealTrader1", Profile.Trophies);
        Assert.Empty(Host.Errors);
    }

    // Storage: a click builds it like any obstacle; a worker carrying gains then drops them there and the resources rise
    [Fact]
    public void ABuiltStorageTakesTheGainsWorkersCarry()
    {
        TestScene.A01 a = TestScene.StartA01();
        Obstacle pile = Put<Obstacle>(a.Side(2, 50), "woodRes");
        Host.Frame();
        Worker w = Find<Worker>("worker1");
        Tap(a.Storage);
        TestScene.RunUntil(() => !a.Storage.isDead());
        // Building the storage costs 2 wood, leaving 3.
        Assert.Equal(3, Res.GetResource(ResourceType.Wood));

        Tap(pile);
        TestScene.RunUntil(() => !pile.isDead());
        Assert.True(w.isCarrying());
        // With the storage built, the pile's gain is carried, so wood stays at 3 until the drop on
        // the storage's road field raises it to 5.
        Assert.Equal(3, Res.GetResource(ResourceType.Wood));
        TestScene.RunUntil(() => !w.isCarrying());
        Assert.Equal(a.Road[5], w.ParentField);
        Assert.Equal(5, Res.GetResource(ResourceType.Wood));
        Assert.Empty(Host.Errors);
    }

    // Pump: built by a click; a Waterguy out of water reserves the built pump and is filled by its spawner's run, whose end frees the pump
    [Fact]
    public void ABuiltPumpRefillsTheWaterguyThatComes()
    {
        TestScene.A01 a = TestScene.StartA01();
        // spawntime 1 and the added WaterSpawner give the pump its run; the puddle gives the
        // Waterguy a task needing water.
        Pump pump = Put<Pump>(a.Side(2, 50), "pump", 0, "spawntime", "1");
        pump.gameObject.AddComponent<WaterSpawner>();
        pump.m_BuildIcon = Icon();
        Obstacle puddle = Put<Obstacle>(a.Side(4, 50), "WaterAPlantWater");
        a.WaterStand(1);
        Host.Frame();
        Waterguy wg = Find<Waterguy>("Waterguy1");

        Tap(pump);
        Tap(puddle);
        // Both taps are handled: the pump is built and the puddle finished before the Waterguy
        // goes to refill.
        TestScene.RunUntil(() => !pump.isDead() && !puddle.isDead());
        Assert.False(Shown(pump.m_BuildIcon));
        TestScene.RunUntil(() => wg.WorkInProgress);
        Assert.Equal(pump.ParentField, wg.ParentField);
        // While it refills at the pump's field the Waterguy holds the reservation; the end of the
        // run frees the pump and leaves it holding 1 water.
        Assert.True(pump.Reserved);
        TestScene.RunUntil(() => !pump.Reserved);
        Assert.Equal(1, wg.GetWater());
        Assert.False(wg.Busy);
        TestScene.RunUntil(() => wg.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    // Switch, ExploraModeGate: a shut gate blocks the way; the finished lever sounds and opens every "gateobj" gate, a lever with none opens nothing
    [Fact]
    public void ALeverOpensItsGates()
    {
        TestScene.A01 a = TestScene.StartA01();
        Field g = a.Side(2, 50), beyond = TestScene.Field("Beyond", 100, 100);
        // The gate on field g is the only link to the Beyond field, so Beyond stays unreachable
        // while the gate is shut.
        TestScene.Link(g, beyond);
        ExploraModeGate gate1 = TestScene.Obj<ExploraModeGate>("Gate1", g.transform.position, "gate");
        ExploraModeGate gate2 = TestScene.Obj<ExploraModeGate>("Gate2", a.Side(2, -50).transform.position, "gate");
        Switch lever = Put<Switch>(a.Side(4, 50), "lever", 0, "gateobj", "Gate1 Gate2");
        Host.Frame();
        // A shut gate reads as dead; opening it turns isDead false.
        Assert.True(gate1.isDead());
        Assert.False(beyond.IsReachable);

        Tap(lever);
        TestScene.RunUntil(() => !lever.isDead());
        Assert.True(Singleton<AudioManager>.Instance.IsPlayingFX("g_special_lever"));
        Assert.True(Singleton<AudioManager>.Instance.IsPlayingFX("g_special_gate_open"));
        Assert.False(gate1.isDead());
        Assert.False(gate2.isDead());
        // Reachability is checked only after a further frame, once both gates have opened.
        Host.Frame();
        Assert.True(beyond.IsReachable);
        // A lever with no gateobj must still finish its action without raising errors.
        Switch bare = Put<Switch>(a.Side(3, 50), "lever");
        Host.Frame();
        Tap(bare);
        TestScene.RunUntil(() => !bare.isDead());
        Assert.Empty(Host.Errors);
    }

    // thief mode: the van hides and its worker is the thief-mode worker; the lever sounds but leaves the gate shut
    [Fact]
    public void InThiefModeTheLeverLeavesTheGateShut()
    {
        TestScene.A01 a = TestScene.StartA01("ThiefMode");
        // In thief mode the van is inactive and worker1 serves as the thief-mode worker, away from
        // home and without one.
        Assert.False(a.Van.gameObject.activeSelf);
        Worker w = GameWorld.Instance.ThiefModeWorker;
        Assert.Same(Find<Worker>("worker1"), w);
        Assert.False(w.IsAtHome);
        Assert.Null(w.Home);
        ExploraModeGate gate = TestScene.Obj<ExploraModeGate>("Gate1", a.Side(2, 50).transform.position, "gate");
        Switch lever = Put<Switch>(a.Side(4, 50), "lever", 0, "gateobj", "Gate1");
        Host.Frame();

        Tap(lever);
        TestScene.RunUntil(() => !lever.isDead());
        Assert.True(Singleton<AudioManager>.Instance.IsPlayingFX("g_special_lever"));
        // The lever sound plays but the gate-open sound does not, and the gate stays dead, that
        // is, shut.
        Assert.False(Singleton<AudioManager>.Instance.IsPlayingFX("g_special_gate_open"));
        Assert.True(gate.isDead());
        Assert.Empty(Host.Errors);
    }
}

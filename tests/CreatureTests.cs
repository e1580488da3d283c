/*
 * Tests for the game's creatures and their spawners, each run in a simulated scene: level a01 is
 * built through TestScene, objects and creatures are placed, then Host clicks, runs frames or
 * advances time while the asserts check positions, animations, resources and timings. The static
 * helpers build shared parts of a scene (a demolition stand, a scorpion beside a road, a raft
 * route with its spawner, a crow spawner) before the test begins. TestScene.RunUntil's return
 * value is used as the time a condition first held, and later intervals are measured from it. Each
 * test ends by requiring Host.Errors to be empty.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    /// <summary>
    /// Reads CreatureBase's private m_Animation through reflection to get the current animation
    /// name. GetField returns null when no such field exists, so GetValue would then throw instead
    /// of returning a value.
    /// </summary>
    static string Anim(CreatureBase c)
    {
        return (string)typeof(CreatureBase).GetField("m_Animation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
    }

    /// <summary>
    /// Adds a child to the prefab: a 20 by 20 sprite at the origin, or a bare GameObject when
    /// sprite is false. When a balanceId is given, the child is passed to TestScene.Fields and its
    /// result is returned instead.
    /// </summary>
    static GameObject Part(GameObject prefab, string name, string balanceId = null, bool sprite = true)
    {
        GameObject go = sprite ? TestScene.Sprite(name, Vector3.zero, 20, 20) : new GameObject(name);
        go.transform.parent = prefab.transform;
        return balanceId != null ? TestScene.Fields(go, balanceId) : go;
    }

    /// <summary>
    /// Adds the side field a.Side(2, 50) and a demo stand at (100, 52) that uses the DemoGuy worker
    /// prefab. The closing frame lets the stand create its guy, which the tests then find as the
    /// only Demoguy.
    /// </summary>
    static void Demo(TestScene.A01 a, bool booms = true)
    {
        a.Side(2, 50);
        Demoguy guy = TestScene.WorkerPrefab<Demoguy>("DemoGuy").GetComponent<Demoguy>();
        // With booms false both explosion prefab fields stay unset, and the second test checks
        // that a blast still finishes without them.
        if (booms)
        {
            guy.SmallExplosionPrefab = Host.MakePrefab(new GameObject("SmallBoom"));
            guy.BigExplosionPrefab = Host.MakePrefab(new GameObject("BigBoom"));
        }
        TestScene.DemoStand(new Vector3(100, 52, 0), 1, guy.gameObject);
        Host.Frame();
    }

    // A demoguy's finished action on a small demolition object blows it up: dead, explosion at 0.8 s, alive again at 1 s.
    [Fact]
    public void ADemoguyBlowsUpASmallDemolitionObject()
    {
        TestScene.A01 a = TestScene.StartA01();
        Demo(a);
        Obstacle rock = TestScene.Obj<Obstacle>("Rock", new Vector3(150, 52, 0), "DemoSmallRock");
        Host.Frame();
        // Assert.Single also requires that the stand made exactly one guy.
        Demoguy guy = Assert.Single(UnityEngine.Object.FindObjectsOfType<Demoguy>());
        Assert.True(guy.IsAtHome);

        // The click both sends the guy and sets his target at once, before any frame runs.
        Host.Click(rock.transform.position);
        Assert.Same(rock, guy.TargetObj);
        TestScene.RunUntil(() => guy.WorkInProgress);
        Assert.Equal(a.SideField, guy.ParentField);
        // blown is the time of the switch to the Blow animation; the rock is already dead at that
        // point.
        float blown = TestScene.RunUntil(() => Anim(guy) == "Blow");
        Assert.True(rock.isDead());
        // 0.75 s is still below the 0.8 s explosion time, so no SmallBoom clone may exist yet.
        Host.Advance(0.75f);
        Assert.Null(GameObject.Find("SmallBoom(Clone)"));
        GameObject boom = null;
        TestScene.RunUntil(() => (boom = GameObject.Find("SmallBoom(Clone)")) != null);
        // The window of 0.79 to 0.83 s leaves room for the frame in which RunUntil notices the
        // clone.
        Assert.InRange(Time.time - blown, 0.79f, 0.83f);
        // The explosion is placed at the rock's own position.
        Assert.Equal(rock.transform.position, boom.transform.position);
        Assert.Null(GameObject.Find("BigBoom(Clone)"));
        Assert.True(rock.isDead());
        TestScene.RunUntil(() => !rock.isDead());
        // The rock comes back to life about 1 s after the blow, 0.2 s after the explosion.
        Assert.InRange(Time.time - blown, 0.99f, 1.03f);
        Assert.True(AudioManager.Instance.IsPlayingFX("g_tnt_blow"));
        TestScene.RunUntil(() => guy.IsAtHome);
        // The revived rock stays alive once the guy is home again.
        Assert.False(rock.isDead());
        Assert.Empty(Host.Errors);
    }

    // With no explosion prefab the blast still finishes: the object alive again, the guy home.
    [Fact]
    public void ABlastWithoutAnExplosionPrefabStillFinishes()
    {
        TestScene.A01 a = TestScene.StartA01();
        Demo(a, false);
        Obstacle rock = TestScene.Obj<Obstacle>("Rock", new Vector3(150, 52, 0), "DemoSmallRock");
        Host.Frame();
        Demoguy guy = Assert.Single(UnityEngine.Object.FindObjectsOfType<Demoguy>());
        Host.Click(rock.transform.position);
        // Both conditions are checked together, so the test passes only when the revival and the
        // return both happen without the prefabs.
        TestScene.RunUntil(() => !rock.isDead() && guy.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    // A big object gets the big explosion; a pit finishes at once, alive with no blast.
    [Fact]
    public void BigObjectsGetTheBigBlastAndPitsFinishAtOnce()
    {
        TestScene.A01 a = TestScene.StartA01();
        Demo(a);
        Obstacle tree = TestScene.Obj<Obstacle>("Tree", new Vector3(150, 52, 0), "DemoBigTree");
        Obstacle pit = TestScene.Obj<Obstacle>("Pit", new Vector3(50, -52, 0), "DemoPit");
        // The plant's ParentField is cleared before the frame that brings the tree and the pit
        // into the scene.
        a.Plant.ParentField = null;
        Host.Frame();
        Demoguy guy = Assert.Single(UnityEngine.Object.FindObjectsOfType<Demoguy>());

        Host.Click(tree.transform.position);
        // Only the big prefab is expected for the tree; the following line checks that no small
        // one appeared.
        TestScene.RunUntil(() => GameObject.Find("BigBoom(Clone)") != null);
        Assert.Null(GameObject.Find("SmallBoom(Clone)"));
        TestScene.RunUntil(() => guy.IsAtHome);
        // Like the rock, the tree is alive again after the blast.
        Assert.False(tree.isDead());

        Host.Click(pit.transform.position);
        TestScene.RunUntil(() => guy.WorkInProgress);
        TestScene.RunUntil(() => !pit.isDead());
        // The pit is alive again without the guy ever reaching the Blow animation.
        Assert.NotEqual("Blow", Anim(guy));
        Assert.False(guy.Busy);
        // 1.2 s is longer than the 1 s blast sequence, so any blast that belonged to the pit would
        // have shown by now.
        Host.Advance(1.2f);
        Assert.False(pit.isDead());
        // Only the tree's BigBoom exists, which shows the pit made no explosion of its own.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("BigBoom"));
        Assert.Null(GameObject.Find("SmallBoom(Clone)"));
        Assert.Empty(Host.Errors);
    }

    // The goals hide; the guard patrols them by id, catches the idle thief within 45 units and sends it back, patrols again 2 s later.
    [Fact]
    public void TheThiefModeGuardPatrolsByIdAndSendsTheThiefBack()
    {
        TestScene.A01 a = TestScene.StartA01("ThiefMode", false);
        SecurityguardThiefMode guard = TestScene.Sprite("Guard1", new Vector3(200, 0, 0)).AddComponent<SecurityguardThiefMode>();
        // Goal 2 is created before goal 1, so the patrol order checked below comes from secggoalid
        // and not from creation order.
        TestScene.Obj<SecurityguardGoal>("Goal2", a.PlantField.transform.position, null, 0, "secgid", "Guard1", "secggoalid", "2");
        TestScene.Obj<SecurityguardGoal>("Goal1", a.Road[5].transform.position, null, 0, "secgid", "Guard1", "secggoalid", "1");
        Worker thief = TestScene.TheWorker();
        // In thief mode the level's one worker is GameWorld's ThiefModeWorker, and it starts away
        // from home on road[1].
        Assert.Same(thief, GameWorld.Instance.ThiefModeWorker);
        Assert.False(thief.IsAtHome);
        // GameObject.Find returns only active objects, so the null shows that the goal object has
        // been hidden.
        Assert.Null(GameObject.Find("Goal1"));
        Assert.Equal(a.Road[1], thief.ParentField);

        // The guard first heads for goal 1 on road[5].
        TestScene.RunUntil(() => guard.ParentField == a.Road[5]);
        Assert.False(thief.ThiefModeEscaping);
        // caught is the time the thief starts escaping; the guard is then on road[1] in its Catch
        // animation.
        float caught = TestScene.RunUntil(() => thief.ThiefModeEscaping);
        Assert.Equal("Catch", Anim(guard));
        Assert.Equal(a.Road[1], guard.ParentField);
        Vector3 at = guard.transform.position;
        TestScene.RunUntil(() => !thief.ThiefModeEscaping);
        // After the escape the thief ends on road[0] and is no longer busy.
        Assert.Equal(a.Road[0], thief.ParentField);
        Assert.False(thief.Busy);
        // The advance reaches 1.9 s after the catch, where the guard must still stand still; 0.2 s
        // more, at 2.1 s, it must have moved, so it resumes within that span.
        Host.Advance(1.9f - (Time.time - caught));
        Assert.Equal(at, guard.transform.position);
        Host.Advance(0.2f);
        Assert.NotEqual(at, guard.transform.position);
        // The patrol then goes to goal 2 on the plant field and back to goal 1, so it keeps
        // cycling.
        TestScene.RunUntil(() => guard.ParentField == a.PlantField);
        TestScene.RunUntil(() => guard.ParentField == a.Road[5]);
        Assert.Empty(Host.Errors);
    }

    // A goal with both wait bounds holds the guard, idle, min..max-1 whole seconds; one bound of 0 means no wait; LevelFinished ends the wait.
    [Fact]
    public void TheGuardWaitsOnlyWhereBothBoundsAreSet()
    {
        TestScene.A01 a = TestScene.StartA01("ThiefMode", false);
        Field far = TestScene.Field("Far", 400, 0);
        TestScene.Link(a.Road[5], far);
        SecurityguardThiefMode guard = TestScene.Sprite("Guard1", new Vector3(400, 0, 0)).AddComponent<SecurityguardThiefMode>();
        // Goal 1 has both bounds set, 2 and 4, so the guard waits there; goal 2 has a lower bound
        // of 0, so it does not wait there.
        TestScene.Obj<SecurityguardGoal>("Goal1", a.Road[5].transform.position, null, 0, "secgid", "Guard1", "secggoalid", "1", "secgwaittime", "2 4");
        TestScene.Obj<SecurityguardGoal>("Goal2", far.transform.position, null, 0, "secgid", "Guard1", "secggoalid", "2", "secgwaittime", "0 3");
        float[] waits = new float[3];
        for (int i = 0; i < 3; i++)
        {
            // Each lap measures the time from arriving at goal 1 until the guard first moves away
            // again.
            float arrived = TestScene.RunUntil(() => guard.ParentField == a.Road[5]);
            Assert.Equal("Idle", Anim(guard));
            Vector3 at = guard.transform.position;
            TestScene.RunUntil(() => guard.transform.position != at);
            waits[i] = Time.time - arrived;
            TestScene.RunUntil(() => guard.ParentField == far);
            // One frame after reaching the far field the guard has already left its position,
            // which shows it did not wait at goal 2.
            Host.Frame();
            Assert.NotEqual(far.transform.position, guard.transform.position);
        }
        // Each wait must fall within 0.03 of 2.02 or 3.02 s, so whole seconds of 2 or 3 with a
        // short lag; three laps give the wait three chances to be drawn.
        Assert.All(waits, w => Assert.True(Math.Abs(w - 2.02f) < 0.03f || Math.Abs(w - 3.02f) < 0.03f, "wait " + w));

        TestScene.RunUntil(() => guard.ParentField == a.Road[5]);
        // After ModifyTime(-1000) and one frame the level counts as not started, as the next
        // assert requires.
        GameWorld.Instance.ModifyTime(-1000);
        Host.Frame();
        Assert.False(GameWorld.Instance.IsLevelStarted);
        Vector3 stopped = guard.transform.position;
        // For the 5 s after that the guard must stay where it stopped and stay idle.
        Host.Advance(5f);
        Assert.Equal(stopped, guard.transform.position);
        Assert.Equal("Idle", Anim(guard));
        Assert.Empty(Host.Errors);
    }

    // A scorpion at (150, y) by field s beside road[3], and a wood pile on the field beyond s.
    static Scorpion AScorpion(TestScene.A01 a, float y, out Field s, out Obstacle pile)
    {
        // The field s comes from a.Side(3, -80) and is linked on to field T at (150, -160), where
        // the wood pile lies, so a worker sent to the pile has to cross s.
        s = a.Side(3, -80);
        TestScene.Link(s, TestScene.Field("T", 150, -160));
        // Only the scorpion's y changes between the tests: -115 in the biting test and -45 in the
        // one where the bite is called off.
        Scorpion scorpion = TestScene.Creature<Scorpion>("Scorpion", new Vector3(150, y, 0), "scorpionFake");
        pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, -162, 0), "woodRes");
        Host.Frame();
        return scorpion;
    }

    // A scorpion bites a worker stepping onto its field, timed to the worker's speed; a worker's action removes it and counts the trophy.
    [Fact]
    public void AScorpionBitesAWorkerOnItsFieldAndAWorkersActionRemovesIt()
    {
        TestScene.A01 a = TestScene.StartA01();
        Scorpion scorpion = AScorpion(a, -115, out Field s, out Obstacle pile);
        Worker w = TestScene.TheWorker();
        Vector3 at = scorpion.transform.position;

        Host.Click(pile.transform.position);
        // stepped is the time the worker steps onto s; the bite's timing and reach are measured
        // from it.
        float stepped = TestScene.RunUntil(() => w.ParentField == s);
        TestScene.RunUntil(() => w.Dazed);
        // The bite lands 0.28 to 0.34 s after the step, with the worker about 20 units from the
        // scorpion's starting point.
        Assert.InRange(Time.time - stepped, 0.28f, 0.34f);
        Assert.InRange(Vector3.Distance(w.transform.position, at), 19f, 21f);
        TestScene.RunUntil(() => !pile.isDead());
        TestScene.RunUntil(() => w.IsAtHome);

        // A click at the scorpion's position makes its FakeObstacle the worker's target.
        Host.Click(at);
        Assert.Same(scorpion.FakeObstacle, w.TargetObj);
        bool bitten = false;
        // The |= keeps any daze seen in any frame before the work begins, so one bite on the way
        // would still fail the test.
        TestScene.RunUntil(() => (bitten |= w.Dazed) || w.WorkInProgress);
        Assert.False(bitten);
        Assert.Equal(s, w.ParentField);
        // The comparison uses Unity's overloaded ==, which treats a destroyed object as null.
        TestScene.RunUntil(() => scorpion == null);
        // One removed animal sets the trophy count to 1 and gives the tier 1 trophy.
        Assert.Equal(1, SaveManager.Instance.ProfileData.TrophyAnimalCount);
        Assert.Contains("trophyRealAnimals1", SaveManager.Instance.ProfileData.Trophies);
        TestScene.RunUntil(() => w.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    // A bite timed for a worker who then walks away is called off at its time: no daze.
    [Fact]
    public void ABiteIsCalledOffWhenTheWorkerStaysOutOfReach()
    {
        TestScene.A01 a = TestScene.StartA01();
        Scorpion scorpion = AScorpion(a, -45, out Field s, out Obstacle pile);
        Worker w = TestScene.TheWorker();

        Host.Click(pile.transform.position);
        TestScene.RunUntil(() => w.ParentField == s);
        // Stepping onto s schedules the bite as an AttackEvent invoke instead of biting at once.
        Assert.True(scorpion.IsInvoking("AttackEvent"));
        bool bitten = false;
        TestScene.RunUntil(() => (bitten |= w.Dazed) || w.WorkInProgress);
        Assert.False(bitten);
        // Once the worker has reached its work the scheduled AttackEvent is gone, and the scorpion
        // has not moved.
        Assert.False(scorpion.IsInvoking("AttackEvent"));
        Assert.Equal(new Vector3(150, -45, 0), scorpion.transform.position);
        Assert.Empty(Host.Errors);
    }

    // A snake stays put and blocks its field; priority 3 when reachable, 1 when not; a worker's action removes it with its effect; 25 animals give tier 2.
    [Fact]
    public void ASnakeStaysUntilAWorkersActionRemovesItWithItsEffect()
    {
        TestScene.A01 a = TestScene.StartA01();
        // The far field has no links, so the second snake on it cannot be reached, and that is why
        // its priority is 1 and not 3.
        TestScene.Field("Far", 400, 100);
        GameObject boom = Host.MakePrefab(new GameObject("SnakeBoom"));
        boom.AddComponent<ParticleSystem>();
        Snake snake = TestScene.Creature<Snake>("Snake", new Vector3(150, 52, 0), "snakeFake");
        snake.m_DestroyEffectPrefab = boom;
        Snake other = TestScene.Creature<Snake>("Snake2", new Vector3(400, 102, 0), "snakeFake");
        // Starting at 24 makes this removal the 25th, the count at which tier 2 replaces tier 1 in
        // the trophy list.
        SaveManager.Instance.ProfileData.TrophyAnimalCount = 24;
        Host.Frame();
        Vector3 at = snake.transform.position;
        Assert.Equal(3, snake.GetRaycastPriority());
        Assert.Equal(1, other.GetRaycastPriority());
        Assert.True(a.SideField.isBlocking());
        // Over 3 s the snake does not move and stays idle.
        Host.Advance(3f);
        Assert.Equal(at, snake.transform.position);
        Assert.Equal("Idle", Anim(snake));

        Host.Click(at);
        Worker w = TestScene.TheWorker();
        // The click targets the ObstacleCreatureFake child, not the Snake component itself.
        Assert.Same(snake.GetComponentInChildren<ObstacleCreatureFake>(), w.TargetObj);
        TestScene.RunUntil(() => snake == null);
        ParticleSystem fx = GameObject.Find("SnakeBoom(Clone)").GetComponent<ParticleSystem>();
        // The destroy effect is a playing, non-looping clone placed where the snake stood.
        Assert.True(fx.isPlaying);
        Assert.False(fx.loop);
        Assert.Equal(at, fx.transform.position);
        Assert.Equal(25, SaveManager.Instance.ProfileData.TrophyAnimalCount);
        Assert.Contains("trophyRealAnimals2", SaveManager.Instance.ProfileData.Trophies);
        Assert.DoesNotContain("trophyRealAnimals1", SaveManager.Instance.ProfileData.Trophies);
        // Once the snake is gone its field no longer blocks.
        Assert.False(a.SideField.isBlocking());
        TestScene.RunUntil(() => w.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    static Obstacle Rafts(TestScene.A01 a, string wait, out Field stop, string resTypes = "Wood")
    {
        // The water fields run from W0 (300, 150) over W1 and the stop (150, 150) to the exit (50,
        // 150); the land reaches the stop only through the gate field linked to the side field.
        Field gate = TestScene.Field("GateField", 150, 100), w0 = TestScene.Field("W0", 300, 150, true);
        Field w1 = TestScene.Field("W1", 225, 150, true), exit = TestScene.Field("Exit", 50, 150, true);
        stop = TestScene.Field("Stop", 150, 150);
        TestScene.Link(a.SideField, gate);
        TestScene.Link(gate, stop);
        TestScene.Link(w0, w1);
        TestScene.Link(w1, stop);
        TestScene.Link(stop, exit);
        GameObject raft = Host.MakePrefab(new GameObject("Raft"));
        // One child per resource type, each with an Obstacle and its own balance id; the restypes
        // value picks which of them a raft carries.
        foreach (string res in new[] { "Tool", "Wood", "Rock", "Seed" })
            Part(raft, res, res.ToLower() + "ResStandOne").AddComponent<Obstacle>();
        GameObject coin = Part(raft, "CoinRaft", "Coin");
        coin.AddComponent<CircleCollider2D>();
        coin.AddComponent<CoinRaft>();
        Part(raft, "Wake", null, false).AddComponent<ParticleSystem>();
        Part(raft, "RaftFake", "raftFake", false).AddComponent<ObstacleCreatureFake>();
        raft.AddComponent<Raft>().m_CanTravelOnWater = true;
        Obstacle gateObj = TestScene.Obj<Obstacle>("RaftGate1", new Vector3(150, 102, 0), "gate");
        // The spawner object stays inactive while its DynamicFields keys and values are filled,
        // because Unity runs a component's Awake only once the object is active, so the spawner
        // starts with all of its fields set.
        GameObject go = new GameObject("RaftSpawner1");
        go.transform.position = w0.transform.position;
        go.SetActive(false);
        DynamicFields fields = go.AddComponent<DynamicFields>();
        fields.Keys.AddRange(new[] { "spawnchance", "spawnlimit", "spawntime", "restypes", "raftspeed", "coinprobabs" });
        fields.Values.AddRange(new[] { "100", "1", "1 2", resTypes, "100 101", "1 0 0" });
        go.AddComponent<RaftSpawner>().m_SpawnPrefab = raft;
        go.SetActive(true);
        // Goal 1 at the stop names the gate and the wait time; goal 2 at the exit has neither, so
        // the raft only pauses at the stop.
        TestScene.Obj<RaftGoal>("RaftGoal1", stop.transform.position, null, 0, "raftgoalid", "1", "raftspawnerid", "RaftSpawner1", "raftgateid", "RaftGate1", "raftwaittime", wait);
        TestScene.Obj<RaftGoal>("RaftGoal2", exit.transform.position, null, 0, "raftgoalid", "2", "raftspawnerid", "RaftSpawner1");
        return gateObj;
    }

    // A hidden raft sets off after LevelStarted with a wood load, waits at its stop with the gate open (shut as it leaves), returns to the pool, goes again.
    [Fact]
    public void ARaftSailsItsStopsAndReturnsToThePool()
    {
        TestScene.Begin("a01");
        Obstacle gate = null;
        Field stop = null;
        float started = 0;
        // started is taken inside the build callback, and the spawn time is measured from it.
        TestScene.A01 a = TestScene.BuildA01(l => { gate = Rafts(l, "3 3", out stop); started = Time.time; });
        Raft raft = Assert.Single(UnityEngine.Object.FindObjectsOfType<Raft>());
        // Every renderer of the pooled raft starts disabled.
        Assert.All(raft.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        TestScene.RunUntil(() => raft.GetComponentInChildren<Renderer>().enabled);
        // The first trip begins 1 to 2.06 s after the build, which fits the "1 2" spawn time.
        Assert.InRange(Time.time - started, 1f, 2.06f);
        Obstacle wood = raft.GeneratedResource();
        Assert.Equal("Wood", wood.name);
        Assert.False(raft.HasCoin);
        // While the raft sails, its wood load and the gate are both dead and the stop cannot be
        // reached.
        Assert.True(wood.isDead());
        Assert.True(gate.isDead());
        Assert.False(stop.IsReachable);

        float arrived = TestScene.RunUntil(() => raft.ParentField == stop);
        // Arriving opens the gate, makes the stop reachable and puts the load on the stop.
        Assert.False(gate.isDead());
        Assert.True(stop.IsReachable);
        Assert.Equal(stop, wood.ParentField);
        Vector3 at = raft.transform.position;
        TestScene.RunUntil(() => raft.transform.position != at);
        // The raft leaves after the 3 s given by "3 3"; the gate and the load are dead again.
        Assert.InRange(Time.time - arrived, 2.99f, 3.05f);
        Assert.True(gate.isDead());
        Assert.True(wood.isDead());
        // A null ParentField marks the raft as back in the pool.
        TestScene.RunUntil(() => raft.ParentField == null);
        Assert.False(wood.isDead());
        Host.Advance(1.02f);
        // 1.02 s after the return the load's alpha has dropped to 0.
        Assert.Equal(0f, wood.renderer.material.color.a, 2);
        TestScene.RunUntil(() => raft.ParentField != null);
        Assert.True(raft.GeneratedResource().isDead());
        // The next trip takes a fresh load, which starts dead, and starts again from W0 at x 300.
        Assert.Equal(300f, raft.transform.position.x, 0);
        TestScene.RunUntil(() => raft.ParentField == stop);
        Assert.Empty(Host.Errors);
    }

    // A worker sent to the load at an open stop holds the raft there and collects it; the raft leaves at once, the gate shuts 0.4 s later.
    [Fact]
    public void AWorkerCollectsTheLoadThroughTheOpenGateWhileTheRaftWaits()
    {
        TestScene.Begin("a01");
        Obstacle gate = null;
        Field stop = null;
        TestScene.A01 a = TestScene.BuildA01(l => gate = Rafts(l, "2 2", out stop));
        Raft raft = Assert.Single(UnityEngine.Object.FindObjectsOfType<Raft>());
        Worker w = TestScene.TheWorker();
        TestScene.RunUntil(() => raft.ParentField == stop);
        Obstacle wood = raft.GeneratedResource();
        Host.Click(wood.transform.position);
        Assert.Same(wood, w.TargetObj);
        Vector3 at = raft.transform.position;
        TestScene.RunUntil(() => w.WorkInProgress);
        Assert.Equal(stop, w.ParentField);
        // While the worker is at work the raft stays at the stop and the gate stays open, even
        // past nothing, since the wait here is only 2 s.
        Assert.Equal(at, raft.transform.position);
        Assert.False(gate.isDead());
        TestScene.RunUntil(() => !wood.isDead());
        // Collecting the load brings the wood count to 6.
        Assert.Equal(6, ResourceManager.Instance.GetResource(ResourceType.Wood));
        // Two frames after the collection the raft has already moved.
        Host.Frames(2);
        Assert.NotEqual(at, raft.transform.position);
        // The gate is still open 0.3 s later and shut by 0.42 s, so it shuts after about 0.4 s.
        Host.Advance(0.3f);
        Assert.False(gate.isDead());
        Host.Advance(0.12f);
        Assert.True(gate.isDead());
        TestScene.RunUntil(() => w.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    // In coin frenzy the raft carries a coin; a worker collects it for its balance entry's cash.
    [Fact]
    public void AWorkerCollectsARaftsCoin()
    {
        TestScene.Begin("a01");
        // CoinFrenzy is set on the current level before the build, and restypes "Coin" makes the
        // raft carry a coin.
        Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue = "CoinFrenzy";
        Field stop = null;
        TestScene.BuildA01(l => { l.Van.name = "Van1"; Rafts(l, "9 9", out stop, "Coin"); });
        Raft raft = Assert.Single(UnityEngine.Object.FindObjectsOfType<Raft>());
        TestScene.RunUntil(() => raft.ParentField == stop);
        Obstacle coin = raft.GeneratedResource();
        // The load is an Obstacle whose level object carries the "Coin" balance id.
        Assert.Equal("Coin", coin.ObjectLevelObject.BalanceID);
        Host.Click(coin.transform.position);
        // The test waits for the cash to reach 11, and the coin is alive again afterward.
        TestScene.RunUntil(() => ResourceManager.Instance.GetResource(ResourceType.Cash) == 11);
        Assert.False(coin.isDead());
        Assert.Empty(Host.Errors);
    }

    static CrowSpawner Crows(string limit)
    {
        GameObject crow = Host.MakePrefab(TestScene.Sprite("Crow", Vector3.zero));
        // The crow has two CrowFake children: the mother, and a wing 40 units above it whose
        // MotherCrowFake points to the mother.
        CrowFake mother = Part(crow, "CrowFake", "crowFake", false).AddComponent<CrowFake>();
        GameObject wing = Part(crow, "CrowWing", "crowFake");
        wing.transform.localPosition = new Vector3(0, 40, 0);
        wing.AddComponent<CrowFake>().MotherCrowFake = mother;
        crow.AddComponent<Crow>();
        // The release checks in the first test allow x from 90 to 110 and y from -15 to -5 around
        // the spawner's point (100, -10).
        CrowSpawner spawner = TestScene.Obj<CrowSpawner>("CrowSpawner1", new Vector3(100, -10, 0), null, 0, "spawnchance", "100", "spawnlimit", limit, "spawntime", "1 2", "crowpostolerance", "20 10");
        spawner.m_SpawnCrowPrefab = crow;
        return spawner;
    }

    // The spawner makes its hidden crows and releases them one by one within the tolerance, fading in; a crow flies to its field.
    [Fact]
    public void TheSpawnerReleasesItsHiddenCrowsOneByOne()
    {
        TestScene.A01 a = TestScene.StartA01();
        Crows("2");
        Host.Frame();
        Crow[] crows = UnityEngine.Object.FindObjectsOfType<Crow>();
        Assert.Equal(2, crows.Length);
        // The crows exist from the start but are kept hidden until they are released.
        Assert.All(crows, c => Assert.False(c.renderer.enabled));
        float start = Time.time;
        Crow first = null;
        TestScene.RunUntil(() => (first = Array.Find(crows, c => c.renderer.enabled)) != null);
        // The first release comes 0.98 to 2.04 s after the start, in line with the "1 2" spawn
        // time.
        Assert.InRange(Time.time - start, 0.98f, 2.04f);
        Assert.InRange(first.transform.position.x, 90f, 110f);
        Assert.InRange(first.transform.position.y, -15f, -5f);
        // A released crow starts almost transparent in the Fly animation and is fully opaque after
        // 0.52 s.
        Assert.True(first.renderer.material.color.a < 0.1f);
        Assert.Equal("Fly", Anim(first));
        Host.Advance(0.52f);
        Assert.Equal(1f, first.renderer.material.color.a, 2);
        TestScene.RunUntil(() => Array.TrueForAll(crows, c => c.renderer.enabled));
        // Both crows are released by 1.98 to 4.06 s after the start, one spawn time after the
        // other.
        Assert.InRange(Time.time - start, 1.98f, 4.06f);
        TestScene.RunUntil(() => first.ParentField == a.Road[2] && Anim(first) == "Idle");
        // A crow that lands sits exactly on road[2].
        Assert.Equal(a.Road[2].transform.position, first.transform.position);
        Assert.Empty(Host.Errors);
    }

    // A click on a crow's second fake goes to its mother (chained while the worker is busy); the chased crow flies off, back to the pool, and comes again.
    [Fact]
    public void AChasedCrowGoesBackToThePoolAndComesAgain()
    {
        TestScene.A01 a = TestScene.StartA01();
        Crows("1");
        Obstacle pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, 52, 0), "woodRes");
        Host.Frame();
        Crow crow = Assert.Single(UnityEngine.Object.FindObjectsOfType<Crow>());
        CrowFake[] fakes = crow.GetComponentsInChildren<CrowFake>();
        Worker w = TestScene.TheWorker();
        TestScene.RunUntil(() => crow.ParentField == a.Road[2] && Anim(crow) == "Idle");

        Host.Click(pile.transform.position);
        // The worker is already busy with the pile, so the click on the wing fake is chained, and
        // so is its mother.
        Host.Click(fakes[1].transform.position);
        Assert.True(fakes[0].Chained);
        Assert.True(fakes[1].Chained);
        Assert.False(fakes[1].areAnyCreaturesSent());
        // The worker is sent to the mother, not the wing; only then does the wing report a
        // creature sent and drop its chain.
        TestScene.RunUntil(() => w.TargetObj == fakes[0]);
        Assert.True(fakes[1].areAnyCreaturesSent());
        Assert.False(fakes[1].Chained);
        TestScene.RunUntil(() => w.WorkInProgress);
        Assert.Equal(a.Road[2], w.ParentField);
        TestScene.RunUntil(() => !w.WorkInProgress);
        Host.Frame();
        Assert.True(crow.renderer.enabled);
        // Right after the chase the crow is still visible but no longer on road[2].
        Assert.NotEqual(a.Road[2].transform.position, crow.transform.position);
        TestScene.RunUntil(() => !crow.renderer.enabled);
        // It hides again only once it is beyond 55 units on x or 50 units on y.
        Assert.True(Mathf.Abs(crow.transform.position.x) > 55f || Mathf.Abs(crow.transform.position.y) > 50f);
        TestScene.RunUntil(() => crow.renderer.enabled);
        TestScene.RunUntil(() => crow.ParentField == a.Road[2] && Anim(crow) == "Idle");
        // The mother fake stays dead after the crow comes back.
        Assert.True(fakes[0].isDead());
        Assert.Empty(Host.Errors);
    }
}

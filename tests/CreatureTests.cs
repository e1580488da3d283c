using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    static string Anim(CreatureBase c)
    {
        return (string)typeof(CreatureBase).GetField("m_Animation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
    }

    static float Until(Func<bool> done, float max = 20)
    {
        float end = Time.time + max;
        while (!done())
        {
            Assert.True(Time.time < end, "timed out");
            Host.Frame();
        }
        return Time.time;
    }

    static T Marker<T>(string name, Vector3 pos, params string[] keyValues) where T : Component
    {
        GameObject go = TestScene.Sprite(name, pos);
        DynamicFields fields = go.AddComponent<DynamicFields>();
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            fields.Keys.Add(keyValues[i]);
            fields.Values.Add(keyValues[i + 1]);
        }
        return go.AddComponent<T>();
    }

    // A creature as a level holds it: its fake child (with its balance id) first, then the creature.
    static T Creature<T>(string name, Vector3 pos, string fakeBalance) where T : ObstacleCreature
    {
        GameObject go = TestScene.Sprite(name, pos);
        TestScene.Obj<ObstacleCreatureFake>(name + "Fake", pos, fakeBalance).transform.parent = go.transform;
        return go.AddComponent<T>();
    }

    static GameObject Part(GameObject prefab, string name, string balanceId = null, bool sprite = true)
    {
        GameObject go = sprite ? TestScene.Sprite(name, Vector3.zero, 20, 20) : new GameObject(name);
        go.transform.parent = prefab.transform;
        if (balanceId != null)
        {
            go.AddComponent<FrameAssist>();
            DynamicFields fields = go.AddComponent<DynamicFields>();
            fields.Keys.Add("balanceid");
            fields.Values.Add(balanceId);
        }
        return go;
    }

    static Worker TheWorker()
    {
        return Assert.Single(UnityEngine.Object.FindObjectsOfType<Worker>(), w => !(w is Demoguy));
    }

    static void Demo(TestScene.A01 a)
    {
        Field field = TestScene.Field("DemoField", 100, 50);
        TestScene.Link(a.Road[2], field);
        Demoguy guy = TestScene.WorkerPrefab<Demoguy>("DemoGuy").GetComponent<Demoguy>();
        guy.SmallExplosionPrefab = Host.MakePrefab(new GameObject("SmallBoom"));
        guy.BigExplosionPrefab = Host.MakePrefab(new GameObject("BigBoom"));
        GameObject go = TestScene.Sprite("Demostand", new Vector3(100, 52, 0));
        new GameObject("counter").AddComponent<TextMesh>().transform.parent = go.transform;
        go.AddComponent<FrameAssist>().Frame = 1;
        DynamicFields fields = go.AddComponent<DynamicFields>();
        fields.Keys.Add("balanceid");
        fields.Values.Add("demoStand");
        go.AddComponent<HomeObject>();
        go.AddComponent<Demostand>().m_spawnPrefab = guy.gameObject;
        Host.Frame();
    }

    // J14: a demoguy's finished action on a small demolition object blows it up: dead, explosion at 0.8 s, alive again at 1 s.
    [Fact]
    public void ADemoguyBlowsUpASmallDemolitionObject()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        Demo(a);
        Obstacle rock = TestScene.Obj<Obstacle>("Rock", new Vector3(150, 52, 0), "DemoSmallRock");
        Host.Frame();
        Demoguy guy = Assert.Single(UnityEngine.Object.FindObjectsOfType<Demoguy>());
        Assert.True(guy.IsAtHome);

        Host.Click(rock.transform.position);
        Assert.Same(rock, guy.TargetObj);
        Until(() => guy.WorkInProgress);
        Assert.Equal(a.SideField, guy.ParentField);
        float blown = Until(() => Anim(guy) == "Blow");
        Assert.True(rock.isDead());
        Host.Advance(0.75f);
        Assert.Null(GameObject.Find("SmallBoom(Clone)"));
        GameObject boom = null;
        Until(() => (boom = GameObject.Find("SmallBoom(Clone)")) != null);
        Assert.InRange(Time.time - blown, 0.79f, 0.83f);
        Assert.Equal(rock.transform.position, boom.transform.position);
        Assert.Null(GameObject.Find("BigBoom(Clone)"));
        Assert.True(rock.isDead());
        Until(() => !rock.isDead());
        Assert.InRange(Time.time - blown, 0.99f, 1.03f);
        Assert.True(AudioManager.Instance.IsPlayingFX("g_tnt_blow"));
        Until(() => guy.IsAtHome);
        Assert.False(rock.isDead());
        Assert.Empty(Host.Errors);
    }

    // A big object gets the big explosion; a pit finishes at once, alive with no blast.
    [Fact]
    public void BigObjectsGetTheBigBlastAndPitsFinishAtOnce()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        Demo(a);
        Obstacle tree = TestScene.Obj<Obstacle>("Tree", new Vector3(150, 52, 0), "DemoBigTree");
        Obstacle pit = TestScene.Obj<Obstacle>("Pit", new Vector3(50, -52, 0), "DemoPit");
        a.Plant.ParentField = null;
        Host.Frame();
        Demoguy guy = Assert.Single(UnityEngine.Object.FindObjectsOfType<Demoguy>());

        Host.Click(tree.transform.position);
        Until(() => GameObject.Find("BigBoom(Clone)") != null);
        Assert.Null(GameObject.Find("SmallBoom(Clone)"));
        Until(() => guy.IsAtHome);
        Assert.False(tree.isDead());

        Host.Click(pit.transform.position);
        Until(() => guy.WorkInProgress);
        Until(() => !pit.isDead());
        Assert.NotEqual("Blow", Anim(guy));
        Assert.False(guy.Busy);
        Host.Advance(1.2f);
        Assert.False(pit.isDead());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("BigBoom"));
        Assert.Null(GameObject.Find("SmallBoom(Clone)"));
        Assert.Empty(Host.Errors);
    }

    static TestScene.A01 ThiefLevel()
    {
        TestScene.Begin("a01");
        Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue = "ThiefMode";
        return TestScene.BuildA01(false);
    }

    // J15: the goals hide; the guard patrols them by id, catches the idle thief within 45 units and sends it back, patrols again 2 s later.
    [Fact]
    public void TheThiefModeGuardPatrolsByIdAndSendsTheThiefBack()
    {
        TestScene.A01 a = ThiefLevel();
        SecurityguardThiefMode guard = TestScene.Sprite("Guard1", new Vector3(200, 0, 0)).AddComponent<SecurityguardThiefMode>();
        Marker<SecurityguardGoal>("Goal2", a.PlantField.transform.position, "secgid", "Guard1", "secggoalid", "2");
        Marker<SecurityguardGoal>("Goal1", a.Road[5].transform.position, "secgid", "Guard1", "secggoalid", "1");
        Worker thief = TheWorker();
        Assert.Same(thief, GameWorld.Instance.ThiefModeWorker);
        Assert.False(thief.IsAtHome);
        Assert.Null(GameObject.Find("Goal1"));
        Assert.Equal(a.Road[1], thief.ParentField);

        Until(() => guard.ParentField == a.Road[5]);
        Assert.False(thief.ThiefModeEscaping);
        float caught = Until(() => thief.ThiefModeEscaping);
        Assert.Equal("Catch", Anim(guard));
        Assert.Equal(a.Road[1], guard.ParentField);
        Vector3 at = guard.transform.position;
        Until(() => !thief.ThiefModeEscaping);
        Assert.Equal(a.Road[0], thief.ParentField);
        Assert.False(thief.Busy);
        Host.Advance(1.9f - (Time.time - caught));
        Assert.Equal(at, guard.transform.position);
        Host.Advance(0.2f);
        Assert.NotEqual(at, guard.transform.position);
        Until(() => guard.ParentField == a.PlantField);
        Until(() => guard.ParentField == a.Road[5]);
        Assert.Empty(Host.Errors);
    }

    // A goal with both wait bounds holds the guard, idle, min..max-1 whole seconds; one bound of 0 means no wait; LevelFinished ends the wait.
    [Fact]
    public void TheGuardWaitsOnlyWhereBothBoundsAreSet()
    {
        TestScene.A01 a = ThiefLevel();
        Field far = TestScene.Field("Far", 400, 0);
        TestScene.Link(a.Road[5], far);
        SecurityguardThiefMode guard = TestScene.Sprite("Guard1", new Vector3(400, 0, 0)).AddComponent<SecurityguardThiefMode>();
        Marker<SecurityguardGoal>("Goal1", a.Road[5].transform.position, "secgid", "Guard1", "secggoalid", "1", "secgwaittime", "2 4");
        Marker<SecurityguardGoal>("Goal2", far.transform.position, "secgid", "Guard1", "secggoalid", "2", "secgwaittime", "0 3");
        float[] waits = new float[3];
        for (int i = 0; i < 3; i++)
        {
            float arrived = Until(() => guard.ParentField == a.Road[5]);
            Assert.Equal("Idle", Anim(guard));
            Vector3 at = guard.transform.position;
            Until(() => guard.transform.position != at);
            waits[i] = Time.time - arrived;
            Until(() => guard.ParentField == far);
            Host.Frame();
            Assert.NotEqual(far.transform.position, guard.transform.position);
        }
        Assert.All(waits, w => Assert.True(Math.Abs(w - 2.02f) < 0.03f || Math.Abs(w - 3.02f) < 0.03f, "wait " + w));

        Until(() => guard.ParentField == a.Road[5]);
        GameWorld.Instance.ModifyTime(-1000);
        Host.Frame();
        Assert.False(GameWorld.Instance.IsLevelStarted);
        Vector3 stopped = guard.transform.position;
        Host.Advance(5f);
        Assert.Equal(stopped, guard.transform.position);
        Assert.Equal("Idle", Anim(guard));
        Assert.Empty(Host.Errors);
    }

    static Field[] ScorpionFields(TestScene.A01 a)
    {
        Field s = TestScene.Field("S", 150, -80), t = TestScene.Field("T", 150, -160);
        TestScene.Link(a.Road[3], s);
        TestScene.Link(s, t);
        return new[] { s, t };
    }

    // J16: a scorpion bites a worker stepping onto its field, timed to the worker's speed; a worker's action removes it and counts the trophy.
    [Fact]
    public void AScorpionBitesAWorkerOnItsFieldAndAWorkersActionRemovesIt()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        Field[] f = ScorpionFields(a);
        Scorpion scorpion = Creature<Scorpion>("Scorpion", new Vector3(150, -115, 0), "scorpionFake");
        Obstacle pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, -162, 0), "woodRes");
        Host.Frame();
        Worker w = TheWorker();
        Vector3 at = scorpion.transform.position;

        Host.Click(pile.transform.position);
        float stepped = Until(() => w.ParentField == f[0]);
        Until(() => w.Dazed);
        Assert.InRange(Time.time - stepped, 0.28f, 0.34f);
        Assert.InRange(Vector3.Distance(w.transform.position, at), 19f, 21f);
        Until(() => !pile.isDead());
        Until(() => w.IsAtHome);

        Host.Click(at);
        Assert.Same(scorpion.FakeObstacle, w.TargetObj);
        bool bitten = false;
        Until(() => (bitten |= w.Dazed) || w.WorkInProgress);
        Assert.False(bitten);
        Assert.Equal(f[0], w.ParentField);
        Until(() => scorpion == null);
        Assert.Equal(1, SaveManager.Instance.ProfileData.TrophyAnimalCount);
        Assert.Contains("trophyRealAnimals1", SaveManager.Instance.ProfileData.Trophies);
        Until(() => w.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    // A bite timed for a worker who then walks away is called off at its time: no daze.
    [Fact]
    public void ABiteIsCalledOffWhenTheWorkerStaysOutOfReach()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        Field[] f = ScorpionFields(a);
        Scorpion scorpion = Creature<Scorpion>("Scorpion", new Vector3(150, -45, 0), "scorpionFake");
        Obstacle pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, -162, 0), "woodRes");
        Host.Frame();
        Worker w = TheWorker();

        Host.Click(pile.transform.position);
        Until(() => w.ParentField == f[0]);
        Assert.True(scorpion.IsInvoking("AttackEvent"));
        bool bitten = false;
        Until(() => (bitten |= w.Dazed) || w.WorkInProgress);
        Assert.False(bitten);
        Assert.False(scorpion.IsInvoking("AttackEvent"));
        Assert.Equal(new Vector3(150, -45, 0), scorpion.transform.position);
        Assert.Empty(Host.Errors);
    }

    // A snake stays put and blocks its field; priority 3 when reachable, 1 when not; a worker's action removes it with its effect; 25 animals give tier 2.
    [Fact]
    public void ASnakeStaysUntilAWorkersActionRemovesItWithItsEffect()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        TestScene.Field("Far", 400, 100);
        GameObject boom = Host.MakePrefab(new GameObject("SnakeBoom"));
        boom.AddComponent<ParticleSystem>();
        Snake snake = Creature<Snake>("Snake", new Vector3(150, 52, 0), "snakeFake");
        snake.m_DestroyEffectPrefab = boom;
        Snake other = Creature<Snake>("Snake2", new Vector3(400, 102, 0), "snakeFake");
        SaveManager.Instance.ProfileData.TrophyAnimalCount = 24;
        Host.Frame();
        Vector3 at = snake.transform.position;
        Assert.Equal(3, snake.GetRaycastPriority());
        Assert.Equal(1, other.GetRaycastPriority());
        Assert.True(a.SideField.isBlocking());
        Host.Advance(3f);
        Assert.Equal(at, snake.transform.position);
        Assert.Equal("Idle", Anim(snake));

        Host.Click(at);
        Worker w = TheWorker();
        Assert.Same(snake.GetComponentInChildren<ObstacleCreatureFake>(), w.TargetObj);
        Until(() => snake == null);
        ParticleSystem fx = GameObject.Find("SnakeBoom(Clone)").GetComponent<ParticleSystem>();
        Assert.True(fx.isPlaying);
        Assert.False(fx.loop);
        Assert.Equal(at, fx.transform.position);
        Assert.Equal(25, SaveManager.Instance.ProfileData.TrophyAnimalCount);
        Assert.Contains("trophyRealAnimals2", SaveManager.Instance.ProfileData.Trophies);
        Assert.DoesNotContain("trophyRealAnimals1", SaveManager.Instance.ProfileData.Trophies);
        Assert.False(a.SideField.isBlocking());
        Until(() => w.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    static Obstacle Rafts(TestScene.A01 a, string wait, out Field stop)
    {
        Field gate = TestScene.Field("GateField", 150, 100), w0 = TestScene.Field("W0", 300, 150, true);
        Field w1 = TestScene.Field("W1", 225, 150, true), exit = TestScene.Field("Exit", 50, 150, true);
        stop = TestScene.Field("Stop", 150, 150);
        TestScene.Link(a.SideField, gate);
        TestScene.Link(gate, stop);
        TestScene.Link(w0, w1);
        TestScene.Link(w1, stop);
        TestScene.Link(stop, exit);
        GameObject raft = Host.MakePrefab(new GameObject("Raft"));
        foreach (string res in new[] { "Tool", "Wood", "Rock", "Seed" })
            Part(raft, res, res.ToLower() + "ResStandOne").AddComponent<Obstacle>();
        GameObject coin = Part(raft, "CoinRaft");
        coin.AddComponent<CircleCollider2D>();
        coin.AddComponent<CoinRaft>();
        Part(raft, "Wake", null, false).AddComponent<ParticleSystem>();
        Part(raft, "RaftFake", "raftFake", false).AddComponent<ObstacleCreatureFake>();
        raft.AddComponent<Raft>().m_CanTravelOnWater = true;
        Obstacle gateObj = TestScene.Obj<Obstacle>("RaftGate1", new Vector3(150, 102, 0), "gate");
        GameObject go = new GameObject("RaftSpawner1");
        go.transform.position = w0.transform.position;
        go.SetActive(false);
        DynamicFields fields = go.AddComponent<DynamicFields>();
        fields.Keys.AddRange(new[] { "spawnchance", "spawnlimit", "spawntime", "restypes", "raftspeed" });
        fields.Values.AddRange(new[] { "100", "1", "1 2", "Wood", "100 101" });
        go.AddComponent<RaftSpawner>().m_SpawnPrefab = raft;
        go.SetActive(true);
        Marker<RaftGoal>("RaftGoal1", stop.transform.position, "raftgoalid", "1", "raftspawnerid", "RaftSpawner1", "raftgateid", "RaftGate1", "raftwaittime", wait);
        Marker<RaftGoal>("RaftGoal2", exit.transform.position, "raftgoalid", "2", "raftspawnerid", "RaftSpawner1");
        return gateObj;
    }

    // J17: a hidden raft sets off after LevelStarted with a wood load, waits at its stop with the gate open (shut as it leaves), returns to the pool, goes again.
    [Fact]
    public void ARaftSailsItsStopsAndReturnsToThePool()
    {
        TestScene.Begin("a01");
        Obstacle gate = null;
        Field stop = null;
        float started = 0;
        TestScene.A01 a = TestScene.BuildA01(l => { gate = Rafts(l, "3 3", out stop); started = Time.time; });
        Raft raft = Assert.Single(UnityEngine.Object.FindObjectsOfType<Raft>());
        Assert.All(raft.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        Until(() => raft.GetComponentInChildren<Renderer>().enabled);
        Assert.InRange(Time.time - started, 1f, 2.06f);
        Obstacle wood = raft.GeneratedResource();
        Assert.Equal("Wood", wood.name);
        Assert.True(wood.isDead());
        Assert.True(gate.isDead());
        Assert.False(stop.IsReachable);

        float arrived = Until(() => raft.ParentField == stop);
        Assert.False(gate.isDead());
        Assert.True(stop.IsReachable);
        Assert.Equal(stop, wood.ParentField);
        Vector3 at = raft.transform.position;
        Until(() => raft.transform.position != at);
        Assert.InRange(Time.time - arrived, 2.99f, 3.05f);
        Assert.True(gate.isDead());
        Assert.True(wood.isDead());
        Until(() => raft.ParentField == null);
        Assert.False(wood.isDead());
        Host.Advance(1.02f);
        Assert.Equal(0f, wood.renderer.material.color.a, 2);
        Until(() => raft.ParentField != null);
        Assert.True(raft.GeneratedResource().isDead());
        Assert.Equal(300f, raft.transform.position.x, 0);
        Until(() => raft.ParentField == stop);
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
        Worker w = TheWorker();
        Until(() => raft.ParentField == stop);
        Obstacle wood = raft.GeneratedResource();
        Host.Click(wood.transform.position);
        Assert.Same(wood, w.TargetObj);
        Vector3 at = raft.transform.position;
        Until(() => w.WorkInProgress);
        Assert.Equal(stop, w.ParentField);
        Assert.Equal(at, raft.transform.position);
        Assert.False(gate.isDead());
        Until(() => !wood.isDead());
        Assert.Equal(6, ResourceManager.Instance.GetResource(ResourceType.Wood));
        Host.Frames(2);
        Assert.NotEqual(at, raft.transform.position);
        Host.Advance(0.3f);
        Assert.False(gate.isDead());
        Host.Advance(0.12f);
        Assert.True(gate.isDead());
        Until(() => w.IsAtHome);
        Assert.Empty(Host.Errors);
    }

    static CrowSpawner Crows(string limit)
    {
        GameObject crow = Host.MakePrefab(TestScene.Sprite("Crow", Vector3.zero));
        CrowFake mother = Part(crow, "CrowFake", "crowFake", false).AddComponent<CrowFake>();
        GameObject wing = Part(crow, "CrowWing", "crowFake");
        wing.transform.localPosition = new Vector3(0, 40, 0);
        wing.AddComponent<CrowFake>().MotherCrowFake = mother;
        crow.AddComponent<Crow>();
        CrowSpawner spawner = Marker<CrowSpawner>("CrowSpawner1", new Vector3(100, -10, 0), "spawnchance", "100", "spawnlimit", limit, "spawntime", "1 2", "crowpostolerance", "20 10");
        spawner.m_SpawnCrowPrefab = crow;
        return spawner;
    }

    // J18: the spawner makes its hidden crows and releases them one by one within the tolerance, fading in; a crow flies to its field.
    [Fact]
    public void TheSpawnerReleasesItsHiddenCrowsOneByOne()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        Crows("2");
        Host.Frame();
        Crow[] crows = UnityEngine.Object.FindObjectsOfType<Crow>();
        Assert.Equal(2, crows.Length);
        Assert.All(crows, c => Assert.False(c.renderer.enabled));
        float start = Time.time;
        Crow first = null;
        Until(() => (first = Array.Find(crows, c => c.renderer.enabled)) != null);
        Assert.InRange(Time.time - start, 0.98f, 2.04f);
        Assert.InRange(first.transform.position.x, 90f, 110f);
        Assert.InRange(first.transform.position.y, -15f, -5f);
        Assert.True(first.renderer.material.color.a < 0.1f);
        Host.Advance(0.52f);
        Assert.Equal(1f, first.renderer.material.color.a, 2);
        Until(() => Array.TrueForAll(crows, c => c.renderer.enabled));
        Assert.InRange(Time.time - start, 1.98f, 4.06f);
        Until(() => first.ParentField == a.Road[2] && Anim(first) == "Idle");
        Assert.Equal(a.Road[2].transform.position, first.transform.position);
        Assert.Empty(Host.Errors);
    }

    // A click on a crow's second fake goes to its mother (chained while the worker is busy); the chased crow flies off, back to the pool, and comes again.
    [Fact]
    public void AChasedCrowGoesBackToThePoolAndComesAgain()
    {
        TestScene.Begin("a01");
        TestScene.A01 a = TestScene.BuildA01();
        Crows("1");
        Obstacle pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, 52, 0), "woodRes");
        Host.Frame();
        Crow crow = Assert.Single(UnityEngine.Object.FindObjectsOfType<Crow>());
        CrowFake[] fakes = crow.GetComponentsInChildren<CrowFake>();
        Worker w = TheWorker();
        Until(() => crow.ParentField == a.Road[2] && Anim(crow) == "Idle");

        Host.Click(pile.transform.position);
        Host.Click(fakes[1].transform.position);
        Assert.True(fakes[0].Chained);
        Assert.True(fakes[1].Chained);
        Assert.False(fakes[1].areAnyCreaturesSent());
        Until(() => w.TargetObj == fakes[0]);
        Assert.True(fakes[1].areAnyCreaturesSent());
        Assert.False(fakes[1].Chained);
        Until(() => w.WorkInProgress);
        Assert.Equal(a.Road[2], w.ParentField);
        Until(() => !w.WorkInProgress);
        Host.Frame();
        Assert.True(crow.renderer.enabled);
        Assert.NotEqual(a.Road[2].transform.position, crow.transform.position);
        Until(() => !crow.renderer.enabled);
        Assert.True(Mathf.Abs(crow.transform.position.x) > 55f || Mathf.Abs(crow.transform.position.y) > 50f);
        Until(() => crow.renderer.enabled);
        Until(() => crow.ParentField == a.Road[2] && Anim(crow) == "Idle");
        Assert.True(fakes[0].isDead());
        Assert.Empty(Host.Errors);
    }

    // A saved level with no state for them removes the scorpion and the snake.
    [Fact]
    public void ScorpionAndSnakeGoWhereTheSavedLevelHasNoStateForThem()
    {
        TestScene.Begin("a01");
        string path = Application.persistentDataPath;
        TestScene.BuildA01();
        Host.Quit();
        Host.Reset();
        Host.PersistentDataPath = path;
        Host.LoadedLevelName = "a01";
        SaveManager.Instance.CurrentPlayer = "Tester";
        Snake snake = null;
        Scorpion scorpion = null;
        TestScene.BuildA01(l => { snake = Creature<Snake>("Snake", new Vector3(150, 52, 0), "snakeFake"); scorpion = Creature<Scorpion>("Scorpion", new Vector3(100, -30, 0), "scorpionFake"); });
        Assert.True(snake == null && scorpion == null);
        Assert.Empty(Host.Errors);
    }
}

/*
 * Checks what SaveManager keeps between starts. Player profiles are kept as .sav files under
 * persistentDataPath/Saves, settings in PlayerPrefs, and level state as StateContext and GameState
 * tables that go through a BinaryFormatter. TestScene.Restart starts again on the same storage.
 * Reload, or a level load followed by a rebuild of the same objects, shows which state comes back
 * from the save. Each test ends with Host.Errors empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static SaveManager Saves { get { return Singleton<SaveManager>.Instance; } }
    static ResourceManager Res { get { return Singleton<ResourceManager>.Instance; } }

    /// <summary>
    /// Save files live in a Saves folder under Application.persistentDataPath, and an empty name
    /// gives the folder itself.
    /// </summary>
    static string SavePath(string file) { return Path.Combine(Application.persistentDataPath, "Saves", file); }

    /// <summary>
    /// Taps go through Host.Click at the component's world position.
    /// </summary>
    static void Tap(Component c) { Host.Click(c.transform.position); }

    [Fact]
    public void AProfileIsKeptForTheNextStart()
    {
        TestScene.Begin("levelMenu", null);
        Saves.AddPlayer("Ann");
        Saves.CurrentPlayer = "Ann";
        // The .sav file exists as soon as the player is added and made current.
        Assert.True(File.Exists(SavePath("Ann.sav")));
        Saves.ProfileData.VillaMoneyAmount = 250;
        Saves.ProfileData.AddUpgrade("villaupfountain1");
        Saves.ProfileData.UnlockTrophy("trophyRealVan", 1);
        // SaveProfile writes the changed money, upgrade and trophy so the restart below can read
        // them back.
        Saves.SaveProfile();

        TestScene.Restart("levelMenu");
        SaveData data = Saves.ProfileData;

        Assert.True(data.GetLevelData("a01").LevelUnlocked);
        Assert.Equal(250, data.VillaMoneyAmount);
        Assert.True(data.HasUpgrade("villaUpFountain"));
        // UnlockTrophy stores the trophy name with its tier appended, which here is
        // trophyRealVan1.
        Assert.Equal(new[] { "trophyRealVan1" }, data.Trophies);

        // With the Saves folder gone, the next start makes the current player a new profile.
        Directory.Delete(SavePath(""), true);
        TestScene.Restart("levelMenu");
        // The new profile for the remembered player starts with 0 villa money and is saved again
        // as Ann.sav.
        Assert.Equal(0, Saves.ProfileData.VillaMoneyAmount);
        Assert.True(File.Exists(SavePath("Ann.sav")));
        Assert.Empty(Host.Errors);
    }

    // Defaults on the first start only; the settings reach AudioManager and the next start.
    [Fact]
    public void DefaultsOnlyOnTheFirstStartThenTheKeptSettings()
    {
        TestScene.Begin("levelMenu", null);
        SaveManager s = Saves;
        Assert.True(Directory.Exists(SavePath("")));
        // Missing keys read as -1 here, so these checks prove each default was written on the
        // first start: tutorials on, everything else off, no players.
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 0 }, new[] { "playerCount", "muteSound", "muteMusic", "muteAmbient", "tutorials", "progressbars" }
            .Select(k => PlayerPrefs.GetInt(k, -1)));
        // Music starts at half volume and the other volumes start at full.
        Assert.Equal(new[] { 1f, 1f, 0.5f, 1f }, new[] { "masterVolume", "soundVolume", "musicVolume", "ambientVolume" }
            .Select(k => PlayerPrefs.GetFloat(k, -1)));
        Assert.Equal("", PlayerPrefs.GetString("currentPlayer", null));

        // MuteSound and ChangeSoundVolume also set AudioManager's ambient mute and volume, which
        // is why MuteAmbient is true and VolumeAmbient is 0.3.
        s.MuteMusic(true);
        s.MuteSound(true);
        s.ChangeMusicVolume(0.2f);
        s.ChangeSoundVolume(0.3f);
        s.ToggleTutorials(false);
        s.ToggleProgressBars(true);
        AudioManager audio = Singleton<AudioManager>.Instance;
        Assert.Equal(new object[] { true, true, true, 0.2f, 0.3f, 0.3f },
            new object[] { audio.MuteMusic, audio.MuteFX, audio.MuteAmbient, audio.VolumeMusic, audio.VolumeFX, audio.VolumeAmbient });
        // SaveSettings writes these values so the restart reads them back instead of the defaults.
        s.SaveSettings();

        TestScene.Restart("levelMenu");
        s = Saves;
        // After the restart SaveManager reports ambient as muted at 0.3 as well, tutorials off and
        // progress bars on.
        Assert.Equal(new object[] { true, true, true, false, true, 0.2f, 0.3f, 0.3f },
            new object[] { s.IsMuteMusic, s.IsMuteFX, s.IsMuteAmbient, s.AreTutorialsOn, s.AreProgressBarsOn, s.MusicVolume, s.FXVolume, s.AmbientVolume });
        audio = Singleton<AudioManager>.Instance;
        Assert.Equal(new object[] { true, true, 0.2f, 0.3f }, new object[] { audio.MuteMusic, audio.MuteFX, audio.VolumeMusic, audio.VolumeFX });
        Assert.Empty(Host.Errors);
    }

    // The later names move down, the profile and saved levels go; no player left clears the current one. "Gold" gives nothing.
    [Fact]
    public void RemovingTheMiddleOfThreePlayers()
    {
        TestScene.Begin("levelMenu", null);
        // Each player gets a profile plus a saved a01.state in a folder of their own name, so
        // removal can be checked for both.
        foreach (string name in new[] { "Ann", "GoldBob", "Cid" })
        {
            Saves.AddPlayer(name);
            Saves.CurrentPlayer = name;
            Directory.CreateDirectory(SavePath(name));
            File.WriteAllText(SavePath(name + "/a01.state"), "");
        }
        // The middle player is made current last. A name containing Gold still gets no full access
        // and no villa money.
        Saves.CurrentPlayer = "GoldBob";
        Assert.False(Saves.ProfileData.FullAcess);
        Assert.Equal(0, Saves.ProfileData.VillaMoneyAmount);

        Saves.RemovePlayer("GoldBob");

        // Removing the second of three players moves Cid from playerName3 to playerName2 and
        // deletes the old last key.
        Assert.Equal(2, PlayerPrefs.GetInt("playerCount"));
        Assert.Equal(new[] { "Ann", "Cid" }, new[] { PlayerPrefs.GetString("playerName1"), PlayerPrefs.GetString("playerName2") });
        Assert.False(PlayerPrefs.HasKey("playerName3"));
        Assert.False(File.Exists(SavePath("GoldBob.sav")));
        Assert.False(Directory.Exists(SavePath("GoldBob")));
        Assert.True(File.Exists(SavePath("Ann.sav")) && File.Exists(SavePath("Ann/a01.state")) && File.Exists(SavePath("Cid.sav")));

        // With every player gone, the count is 0 and CurrentPlayer is the empty string.
        Saves.RemovePlayer("Ann");
        Saves.RemovePlayer("Cid");
        Assert.Equal(0, PlayerPrefs.GetInt("playerCount"));
        Assert.Equal("", Saves.CurrentPlayer);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StateTablesRoundTripThroughBinaryFormatter()
    {
        Host.Reset();
        // Values of several types are boxed into the table to check that each comes back with its
        // type: int, int array, string, bool and float.
        StateContext res = new StateContext { ["Wood"] = 7, ["costs"] = new[] { 0, 0, 2, 0, 0 }, ["name"] = "pile", ["built"] = true, ["t"] = 0.5f };
        GameState state = new GameState { ["van"] = new StateContext { ["level"] = 2 }, ["resourceManager"] = res, ["none"] = new StateContext() };
        BinaryFormatter bf = new BinaryFormatter { Binder = new VersionDeserializationBinder() };
        MemoryStream one = new MemoryStream(), all = new MemoryStream();
        bf.Serialize(one, res);
        bf.Serialize(all, state);
        // Both streams are rewound before reading, because otherwise Deserialize would start at
        // their end.
        one.Position = all.Position = 0;

        StateContext resBack = (StateContext)bf.Deserialize(one);
        GameState back = (GameState)bf.Deserialize(all);

        foreach (StateContext ctx in new[] { resBack, back["resourceManager"] })
        {
            // Ordinal order puts the capital W of Wood before the lowercase keys. The copy nested
            // inside GameState must match the standalone one.
            Assert.Equal(new[] { "Wood", "built", "costs", "name", "t" }, ctx.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(new object[] { 7, true, "pile", 0.5f }, new[] { ctx["Wood"], ctx["built"], ctx["name"], ctx["t"] });
            Assert.Equal(new[] { 0, 0, 2, 0, 0 }, (int[])ctx["costs"]);
        }
        Assert.Equal(3, back.Count);
        Assert.Equal(2, back["van"]["level"]);
        // An empty StateContext comes back as an empty table rather than being dropped, which
        // keeps the count at 3.
        Assert.Empty(back["none"]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ALevelLeftUnfinishedComesBackForTheSamePlayer()
    {
        TestScene.A01 a = TestScene.StartA01();
        a.Choose(a.Plant, 1);
        TestScene.RunUntil(() => a.Plant.GrownLevel == 2);

        // After Reload the plant keeps its type, its level and the 2 seeds. The trophy count is 1,
        // not 2, so restoring does not count the planting again.
        a = TestScene.Reload();

        Assert.Equal("PotAPlant2", a.Plant.PlantType);
        Assert.Equal(2, a.Plant.GrownLevel);
        Assert.Equal(2, Res.GetResource(ResourceType.Seed));
        Assert.Equal(1, Saves.ProfileData.TrophyPlantCount);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Holds the objects BuildE09 creates, so a test can act on them and then look at their
    /// counterparts after the rebuild.
    /// </summary>
    class E09
    {
        public TestScene.A01 A;
        public Trader Trader;
        public Pier Pier;
        public Securitystand Stand;
        public Scorpion Scorpion;
        public Snake Snake;
        public Obstacle Wood;
        public StandSwitch Switch;
    }

    // Level e09 on the a01 layout, its storage built, with a trader, a pier, a guard stand, a wood pile, a scorpion and a snake.
    static E09 BuildE09()
    {
        E09 e = new E09();
        // Everything is added inside the BuildA01 callback, so both builds, before and after the
        // reload, create the same set of objects.
        e.A = TestScene.BuildA01(a =>
        {
            a.Storage.GetComponent<FrameAssist>().Frame = 1;
            e.Trader = TestScene.Obj<Trader>("Trader", a.Side(2, 50).transform.position, "trader", 0, "tradeio", "wood -2 cash 5");
            e.Trader.m_BuildIcon = new GameObject("TraderIcon");
            e.Pier = TestScene.Obj<Pier>("Pier", a.Side(4, -50).transform.position, "pier");
            e.Pier.m_BoatBase = new[] { new GameObject("Boat").AddComponent<Boat>() };
            e.Pier.m_BuildIcon = new GameObject("PierIcon");
            e.Pier.m_UpgradeIcon = new GameObject("PierUpIcon");
            e.Stand = TestScene.Obj<Securitystand>("Stand", a.SideField.transform.position, "securityStand");
            e.Stand.gameObject.AddComponent<HomeObject>();
            // The stand spawns Securityguard workers from this prefab, and exactly one guard is
            // expected after the reload.
            e.Stand.m_spawnPrefab = TestScene.WorkerPrefab<Securityguard>("guard");
            e.Stand.m_BuildIcon = new GameObject("StandIcon");
            e.Wood = TestScene.Obj<Obstacle>("WoodPile", a.Side(1, 50).transform.position, "woodRes");
            e.Scorpion = TestScene.Creature<Scorpion>("Scorpion", a.Side(2, -100).transform.position, "scorpionFake", 1);
            e.Snake = TestScene.Creature<Snake>("Snake", a.Side(4, 50).transform.position, "snakeFake", 1);
            e.Snake.m_DestroyEffectPrefab = Host.MakePrefab(new GameObject("Puff"));
            ((GameObject)e.Snake.m_DestroyEffectPrefab).AddComponent<ParticleSystem>();
            e.Switch = a.SwitchStand(a.Side(3, -50).transform.position, a.Side(5, 50).transform.position, 0, "switchtypes", "wood rock");
        });
        return e;
    }

    // Each kind of saved object is back after another level was loaded; killed creatures remove themselves, not counted again.
    [Fact]
    public void EveryKindOfSavedObjectComesBack()
    {
        TestScene.Begin("e09");
        E09 e = BuildE09();
        // Tapping the van, choosing switch entry 1 and tapping each object starts work on all of
        // them at once.
        Tap(e.A.Van);
        e.A.Choose(e.Switch, 1);
        foreach (Component c in new Component[] { e.Trader, e.Pier, e.Stand, e.Snake, e.Scorpion, e.Wood })
            Tap(c);
        // The wait ends only when every job is done: the trader changed to traderTrader, the pier,
        // stand and switch at level 1, both animals destroyed and some worker carrying. RunUntil
        // is given a limit of 60.
        TestScene.RunUntil(() => e.Trader.ObjectLevelObject.BalanceID == "traderTrader" && e.Pier.Level == 1 && e.Stand.Level == 1 && e.Switch.Level == 1
            && !e.Snake && !e.Scorpion && UnityEngine.Object.FindObjectsOfType<Worker>().Any(w => w.isCarrying()), 60);
        Singleton<GameWorld>.Instance.addToScore(40);
        float timeLeft = Singleton<GameWorld>.Instance.TimeLeft;
        // Loading the menu and then e09 again, with a frame after each load, replaces the scene,
        // so what returns must come from the saved state.
        Application.LoadLevel("levelMenu");
        Host.Frame();
        Application.LoadLevel("e09");
        Host.Frame();

        // BuildE09 runs again to get the new scene's objects for the checks below.
        e = BuildE09();

        // The trader's "wood -2 cash 5" reads back as {0, 0, -2, 0, 5} in the Tool, Seed, Wood,
        // Rock, Cash order.
        Assert.Equal(new[] { 0, 0, -2, 0, 5 }, e.Trader.getObjectCosts());
        Assert.True(e.Pier.Level == 1 && e.Pier.isRunThrough() && e.Pier.m_BoatBase[0].isSpawned());
        Assert.Equal(1, e.Stand.Level);
        Assert.True(e.Switch.Level == 1 && e.Switch.SwitchCurResId == 1 && e.Switch.m_SwitchWheelB.activeSelf);
        // Exactly one guard means the load did not spawn a second one, and two plain workers
        // remain beside it.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Securityguard>());
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Worker>().Count(w => !(w is Securityguard)));
        Assert.False(e.Wood.isDead());
        // The killed animals stay gone, and TrophyAnimalCount is 2, one for each, not raised again
        // by the load.
        Assert.False(e.Snake || e.Scorpion);
        Assert.Equal(2, Saves.ProfileData.TrophyAnimalCount);
        Assert.Equal(new[] { 9, 30, 6, 5, 10 }, TestScene.Counts());
        // TimeLeft is compared within 0.1 of its value before leaving, and the 40 added score is
        // kept.
        Assert.Equal(timeLeft, Singleton<GameWorld>.Instance.TimeLeft, 0.1f);
        Assert.Equal(40, Singleton<GameWorld>.Instance.Score);
        Assert.Empty(Host.Errors);
    }
}

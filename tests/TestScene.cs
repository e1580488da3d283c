using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds scenes in code as the engine would load them from a level: a fresh host, a player profile,
/// fields, level objects with their editor fields, and level a01's van, storage, plant and menus.
/// </summary>
public static class TestScene
{
    /// <summary>A fresh host with its own save folder, the given loaded level and, unless player is null,
    /// a current player profile.</summary>
    public static void Begin(string level, string player = "Tester")
    {
        Restart(level);
        Host.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gametests", Guid.NewGuid().ToString());
        if (player != null)
        {
            Singleton<SaveManager>.Instance.AddPlayer(player);
            Singleton<SaveManager>.Instance.CurrentPlayer = player;
        }
    }

    /// <summary>A new start of the game on the same device, with the given level loaded.</summary>
    public static void Restart(string level)
    {
        Host.Reset();
        Host.LoadedLevelName = level;
    }

    /// <summary>Level a01 quit and built again on the same device, as BuildA01(more).</summary>
    public static A01 Reload(Action<A01> more = null)
    {
        Host.Quit();
        Restart("a01");
        return BuildA01(more);
    }

    /// <summary>Begin("a01") with the level's special value, then BuildA01(storage).</summary>
    public static A01 StartA01(string special = null, bool storage = true)
    {
        Begin("a01");
        if (special != null)
            Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue = special;
        return BuildA01(storage);
    }

    /// <summary>Frames until done; fails after max seconds. Gives the time it ended.</summary>
    public static float RunUntil(Func<bool> done, float max = 20)
    {
        float end = Time.time + max;
        while (!done())
        {
            Assert.True(Time.time < end, "timed out");
            Host.Frame();
        }
        return Time.time;
    }

    public static Worker TheWorker()
    {
        return Assert.Single(UnityEngine.Object.FindObjectsOfType<Worker>());
    }

    public static int Frame(Component c) { return c.GetComponent<FrameAssist>().Frame; }

    /// <summary>The counts of tool, seed, wood, rock and cash.</summary>
    public static int[] Counts()
    {
        ResourceManager rm = ResourceManager.Instance;
        return new[] { rm.GetResource(ResourceType.Tool), rm.GetResource(ResourceType.Seed), rm.GetResource(ResourceType.Wood),
            rm.GetResource(ResourceType.Rock), rm.GetResource(ResourceType.Cash) };
    }

    public static GameObject Sprite(string name, Vector3 pos, float width = 30, float height = 30)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        go.AddComponent<SpriteRenderer>().sprite = Host.MakeSprite(name, new Vector2(width, height));
        return go;
    }

    /// <summary>A level object: sprite, frame, editor fields ("balanceid" first, then key/value pairs),
    /// then the component itself, whose Awake reads them.</summary>
    public static T Obj<T>(string name, Vector3 pos, string balanceId, int frame = 0, params string[] keyValues) where T : Component
    {
        return Fields(Sprite(name, pos), balanceId, frame, keyValues).AddComponent<T>();
    }

    /// <summary>Gives go a frame and its editor fields ("balanceid" first unless null, then key/value pairs).</summary>
    public static GameObject Fields(GameObject go, string balanceId, int frame = 0, params string[] keyValues)
    {
        go.AddComponent<FrameAssist>().Frame = frame;
        DynamicFields fields = go.AddComponent<DynamicFields>();
        if (balanceId != null)
        {
            fields.Keys.Add("balanceid");
            fields.Values.Add(balanceId);
        }
        for (int i = 0; i + 1 < keyValues.Length; i += 2)
        {
            fields.Keys.Add(keyValues[i]);
            fields.Values.Add(keyValues[i + 1]);
        }
        return go;
    }

    /// <summary>A creature as a level holds it: its fake child (with its balance id and frame) first, then the creature.</summary>
    public static T Creature<T>(string name, Vector3 pos, string fakeBalance, int fakeFrame = 0) where T : ObstacleCreature
    {
        GameObject go = Sprite(name, pos);
        Obj<ObstacleCreatureFake>(name + "Fake", pos, fakeBalance, fakeFrame).transform.parent = go.transform;
        return go.AddComponent<T>();
    }

    /// <summary>The Demostand with its counter, spawning guy (if given).</summary>
    public static Demostand DemoStand(Vector3 pos, int frame = 1, GameObject guy = null)
    {
        GameObject go = Sprite("Demostand", pos);
        new GameObject("counter").AddComponent<TextMesh>().transform.parent = go.transform;
        Fields(go, "demoStand", frame).AddComponent<HomeObject>();
        Demostand stand = go.AddComponent<Demostand>();
        stand.m_spawnPrefab = guy;
        return stand;
    }

    public static Field Field(string name, float x, float y, bool water = false)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        Field field = go.AddComponent<Field>();
        field.m_Neighbors = new Field[0];
        field.m_IsWater = water;
        return field;
    }

    /// <summary>A row of linked fields 50 apart from (0, 0) to the right.</summary>
    public static Field[] Line(params string[] names)
    {
        Field[] fields = new Field[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            fields[i] = Field(names[i], i * 50, 0);
            if (i > 0)
                Link(fields[i - 1], fields[i]);
        }
        return fields;
    }

    /// <summary>Makes a and b neighbours of each other.</summary>
    public static void Link(Field a, Field b)
    {
        a.m_Neighbors = new List<Field>(a.m_Neighbors) { b }.ToArray();
        b.m_Neighbors = new List<Field>(b.m_Neighbors) { a }.ToArray();
    }

    public static void ResFrames()
    {
        foreach (ResourceType type in new[] { ResourceType.Tool, ResourceType.Seed, ResourceType.Wood, ResourceType.Rock, ResourceType.Cash })
        {
            GameObject frame = new GameObject("Res" + type);
            new GameObject("label").AddComponent<TextMesh>().transform.parent = frame.transform;
            frame.AddComponent<ResFrame>().m_ResourceType = type;
        }
    }

    public static GameObject WorkerPrefab<T>(string name) where T : Component
    {
        GameObject prefab = Host.MakePrefab(Sprite(name, Vector3.zero, 10, 20));
        prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>The level's choice menu, one choice set per balance id, and the in-game menu holding it.</summary>
    public static ChoiceMenu Menu(params string[] choiceSets)
    {
        GameObject go = new GameObject("ChoiceMenu");
        go.SetActive(false);
        ChoiceMenu menu = AddChoiceMenu(go, choiceSets.Select(Set));
        go.SetActive(true);
        new GameObject("IngameMenu").AddComponent<IngameMenu>().m_ChoiceMenu = menu;
        return menu;
    }

    /// <summary>Adds a choice menu to go, with its button prefab (an icon child) and the given choice sets.</summary>
    public static ChoiceMenu AddChoiceMenu(GameObject go, IEnumerable<ChoiceMenu.ChoiceSet> choiceSets)
    {
        GameObject button = Host.MakePrefab(Sprite("ChoiceButton", Vector3.zero, 20, 20));
        button.AddComponent<CircleCollider2D>();
        Sprite("icon", Vector3.zero, 16, 16).transform.parent = button.transform;
        ChoiceMenuBtn btn = button.AddComponent<ChoiceMenuBtn>();
        btn.m_FadeInTime = 0.1f;
        btn.m_FadeOutTime = 0.1f;
        btn.m_MoveTime = 1000f;
        ChoiceMenu menu = go.AddComponent<ChoiceMenu>();
        menu.m_Button = button;
        menu.m_Radius = 60;
        menu.m_ChoiceSets = choiceSets.ToArray();
        return menu;
    }

    /// <summary>A choice set with four icons, name1 to name4.</summary>
    static ChoiceMenu.ChoiceSet Set(string name)
    {
        ChoiceMenu.ChoiceSet set = new ChoiceMenu.ChoiceSet();
        set.Name = name;
        set.Icons = Enumerable.Range(1, 4).Select(i => Host.MakeSprite(name + i, new Vector2(16, 16))).ToArray();
        return set;
    }

    /// <summary>Level a01 as the tests use it: a road of six fields from the van (road[0]) to the storage
    /// (road[5]), a side field by road[1] for the plant and one by road[3] for other objects.</summary>
    public class A01
    {
        public Field[] Road;
        public Field PlantField, SideField;
        public Van Van;
        public Storage Storage;
        public Plant Plant;
        public ChoiceMenu Menu;

        /// <summary>A field beside road field i, up or down by y.</summary>
        public Field Side(int i, float y)
        {
            Field f = Field("F" + i + "_" + y, i * 50, y);
            Link(Road[i], f);
            return f;
        }

        /// <summary>A built Waterstand beside road[3]; its Waterguy, holding capacity water, comes out when it starts.</summary>
        public Waterstand WaterStand(int capacity = 3)
        {
            GameObject prefab = WorkerPrefab<Waterguy>("waterguy");
            prefab.GetComponent<Waterguy>().m_WaterCapacity = capacity;
            Waterstand stand = Obj<Waterstand>("Waterstand", Side(3, -50).transform.position, "waterStand", 1);
            stand.gameObject.AddComponent<HomeObject>();
            stand.m_spawnPrefab = prefab;
            return stand;
        }

        /// <summary>A click on target, then on its menu's button.</summary>
        public void Choose(Component target, int button)
        {
            Host.Click(target.transform.position);
            Host.Advance(0.2f);
            Host.Click(Menu.Buttons[button].transform.position);
        }

        /// <summary>A switch stand "Switch" at pos making its resources at resAt, with the switchStand choice set,
        /// four resource prefabs res0-res3 and four parts (wheel A, wheel B, wheel animation, icon).</summary>
        public StandSwitch SwitchStand(Vector3 pos, Vector3 resAt, int frame, params string[] keyValues)
        {
            Menu.m_ChoiceSets = Menu.m_ChoiceSets.Concat(new[] { Set("switchStand") }).ToArray();
            StandSwitch sw = Obj<StandSwitch>("Switch", pos, "switchStand", frame, keyValues);
            sw.m_GeneratedResource = new GameObject("Placeholder");
            sw.m_GeneratedResource.transform.position = resAt;
            GameObject[] res = new GameObject[4], parts = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                res[i] = Host.MakePrefab(Sprite("res" + i, Vector3.zero, 10, 10));
                res[i].AddComponent<FrameAssist>().Frame = 1;
                res[i].AddComponent<Obstacle>();
                parts[i] = Sprite("part" + i, pos, 10, 10);
                parts[i].AddComponent<FrameAssist>();
                parts[i].transform.parent = sw.transform;
                parts[i].SetActive(i == 3);
            }
            sw.m_ToolResPrefab = res[0]; sw.m_SeedResPrefab = res[1]; sw.m_WoodResPrefab = res[2]; sw.m_RockResPrefab = res[3];
            sw.m_SwitchWheelA = parts[0]; sw.m_SwitchWheelB = parts[1]; sw.m_SwitchWheelAnim = parts[2]; sw.m_SwitchIcon = parts[3];
            return sw;
        }
    }

    public static A01 BuildA01(bool storage = true, params string[] vanFields)
    {
        return BuildA01(null, storage, vanFields);
    }

    /// <summary>As BuildA01, with more objects added by more before the level starts.</summary>
    public static A01 BuildA01(Action<A01> more, bool storage = true, params string[] vanFields)
    {
        A01 level = new A01();
        new GameObject("Camera").AddComponent<Camera>();
        ResFrames();
        new GameObject("GameWorld").AddComponent<GameWorld>();
        level.Road = Line("Road0", "Road1", "Road2", "Road3", "Road4", "Road5");
        level.PlantField = Field("PlantField", 50, -50);
        Link(level.Road[1], level.PlantField);
        level.SideField = Field("SideField", 150, 50);
        Link(level.Road[3], level.SideField);
        level.Menu = Menu("PotAPlant");
        GameObject van = Fields(Sprite("Van", new Vector3(-5, 0, 0), 40, 40), "van", 0, vanFields);
        van.AddComponent<HomeObject>();
        level.Van = van.AddComponent<Van>();
        level.Van.ParentField = level.Road[0];
        level.Van.m_UpgradeIcon = new GameObject("VanUpgradeIcon");
        level.Van.m_spawnPrefabs = new UnityEngine.Object[] { WorkerPrefab<Worker>("workerA"), WorkerPrefab<Worker>("workerB"), WorkerPrefab<Worker>("worker") };
        if (storage)
        {
            level.Storage = Obj<Storage>("Storage", new Vector3(250, 0, 0), "storage");
            level.Storage.m_BuildIcon = new GameObject("StorageBuildIcon");
        }
        level.Plant = Obj<Plant>("PotAPlant1", new Vector3(50, -52, 0), "PotAPlant");
        if (more != null)
            more(level);
        Host.Frames(2);
        return level;
    }
}

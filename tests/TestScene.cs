using System.Collections.Generic;
using UnityEngine;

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
        Host.Reset();
        Host.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gametests", System.Guid.NewGuid().ToString());
        Host.LoadedLevelName = level;
        if (player != null)
        {
            Singleton<SaveManager>.Instance.AddPlayer(player);
            Singleton<SaveManager>.Instance.CurrentPlayer = player;
        }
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
        GameObject go = Sprite(name, pos);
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
        return go.AddComponent<T>();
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

    public static GameObject WorkerPrefab<T>(string name) where T : Worker
    {
        GameObject prefab = Host.MakePrefab(Sprite(name, Vector3.zero, 10, 20));
        prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>The choice menu with its button prefab (an icon child), one choice set per balance id.</summary>
    public static ChoiceMenu Menu(params string[] choiceSets)
    {
        GameObject button = Host.MakePrefab(Sprite("ChoiceButton", Vector3.zero, 20, 20));
        button.AddComponent<CircleCollider2D>();
        Sprite("icon", Vector3.zero, 16, 16).transform.parent = button.transform;
        ChoiceMenuBtn btn = button.AddComponent<ChoiceMenuBtn>();
        btn.m_FadeInTime = 0.1f;
        btn.m_FadeOutTime = 0.1f;
        btn.m_MoveTime = 1000f;
        GameObject go = new GameObject("ChoiceMenu");
        go.SetActive(false);
        ChoiceMenu menu = go.AddComponent<ChoiceMenu>();
        menu.m_Button = button;
        menu.m_Radius = 60;
        List<ChoiceMenu.ChoiceSet> sets = new List<ChoiceMenu.ChoiceSet>();
        foreach (string name in choiceSets)
        {
            ChoiceMenu.ChoiceSet set = new ChoiceMenu.ChoiceSet();
            set.Name = name;
            set.Icons = new[] { Host.MakeSprite(name + "1", new Vector2(16, 16)), Host.MakeSprite(name + "2", new Vector2(16, 16)),
                Host.MakeSprite(name + "3", new Vector2(16, 16)), Host.MakeSprite(name + "4", new Vector2(16, 16)) };
            sets.Add(set);
        }
        menu.m_ChoiceSets = sets.ToArray();
        go.SetActive(true);
        new GameObject("IngameMenu").AddComponent<IngameMenu>().m_ChoiceMenu = menu;
        return menu;
    }

    /// <summary>Level a01 as the tests use it: a road of six fields from the van (road[0]) to the storage
    /// (road[5]), a side field by road[1] for the plant and one by road[3] for other objects.</summary>
    public class A01
    {
        public Field[] Road = new Field[6];
        public Field PlantField, SideField;
        public Van Van;
        public Storage Storage;
        public Plant Plant;
        public ChoiceMenu Menu;
    }

    public static A01 BuildA01(bool storage = true, params string[] vanFields)
    {
        return BuildA01(null, storage, vanFields);
    }

    /// <summary>As BuildA01, with more objects added by more before the level starts.</summary>
    public static A01 BuildA01(System.Action<A01> more, bool storage = true, params string[] vanFields)
    {
        A01 level = new A01();
        new GameObject("Camera").AddComponent<Camera>();
        ResFrames();
        new GameObject("GameWorld").AddComponent<GameWorld>();
        for (int i = 0; i < 6; i++)
        {
            level.Road[i] = Field("Road" + i, i * 50, 0);
            if (i > 0)
                Link(level.Road[i - 1], level.Road[i]);
        }
        level.PlantField = Field("PlantField", 50, -50);
        Link(level.Road[1], level.PlantField);
        level.SideField = Field("SideField", 150, 50);
        Link(level.Road[3], level.SideField);
        level.Menu = Menu("PotAPlant");
        GameObject van = Sprite("Van", new Vector3(-5, 0, 0), 40, 40);
        van.AddComponent<FrameAssist>();
        DynamicFields fields = van.AddComponent<DynamicFields>();
        fields.Keys.Add("balanceid");
        fields.Values.Add("van");
        for (int i = 0; i + 1 < vanFields.Length; i += 2)
        {
            fields.Keys.Add(vanFields[i]);
            fields.Values.Add(vanFields[i + 1]);
        }
        van.AddComponent<HomeObject>();
        level.Van = van.AddComponent<Van>();
        level.Van.ParentField = level.Road[0];
        level.Van.m_UpgradeIcon = new GameObject("VanUpgradeIcon");
        level.Van.m_spawnPrefabs = new Object[] { WorkerPrefab<Worker>("workerA"), WorkerPrefab<Worker>("workerB"), WorkerPrefab<Worker>("worker") };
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

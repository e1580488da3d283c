// The host's part: loads level a01 as the engine would, clicks its plant, picks a type in the choice
// menu, runs 30 seconds of game time and prints what happened.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Builds an object called name at (x, y) with a size by size sprite. Given a balance id, it
    /// also gets a FrameAssist and a DynamicFields whose key "balanceid" and value sit at the same
    /// index of Keys and Values.
    /// </summary>
    static GameObject Make(string name, float x, float y, float size, string balanceId = null)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<SpriteRenderer>().sprite = Host.MakeSprite(name, new Vector2(size, size));
        if (balanceId != null)
        {
            go.AddComponent<FrameAssist>();
            DynamicFields editorFields = go.AddComponent<DynamicFields>();
            editorFields.Keys.Add("balanceid");
            editorFields.Values.Add(balanceId);
        }
        return go;
    }

    static void Main()
    {
        Host.LoadedLevelName = "a01";
        // Each run gets a new folder under the temp path, so nothing saved by an earlier run is
        // found there.
        Host.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "example-" + Guid.NewGuid());
        SaveManager.Instance.AddPlayer("Ann");
        SaveManager.Instance.CurrentPlayer = "Ann";

        new GameObject("Main Camera").AddComponent<Camera>();
        // Makes one frame for each of the five resource types Print reports, each with a child
        // named "count" that holds a TextMesh.
        foreach (ResourceType type in new[] { ResourceType.Tool, ResourceType.Seed, ResourceType.Wood, ResourceType.Rock, ResourceType.Cash })
        {
            GameObject frame = new GameObject("frame" + type);
            new GameObject("count").AddComponent<TextMesh>().transform.parent = frame.transform;
            frame.AddComponent<ResFrame>().m_ResourceType = type;
        }
        new GameObject("GameWorld").AddComponent<GameWorld>();

        // fields: a road from the van to the storage, the plant's bed beside it
        Field[] road = new Field[6];
        // The road fields lie 50 units apart on y = 0, at x = 0, 50, ..., 250. The van at x = -5
        // lies by road[0] and the storage at x = 250 stands on road[5].
        for (int i = 0; i < road.Length; i++)
        {
            road[i] = new GameObject("field" + i).AddComponent<Field>();
            road[i].transform.position = new Vector3(i * 50, 0, 0);
        }
        Field bed = new GameObject("bed").AddComponent<Field>();
        // The bed sits 50 units below road[1], and the plant placed at (50, -52) stands on it.
        bed.transform.position = new Vector3(50, -50, 0);
        for (int i = 0; i < road.Length; i++)
            road[i].m_Neighbors = road.Where((f, j) => Math.Abs(i - j) == 1).ToArray();
        // The bed is linked both ways with road[1] only, which is its one way onto the road.
        road[1].m_Neighbors = road[1].m_Neighbors.Concat(new[] { bed }).ToArray();
        bed.m_Neighbors = new[] { road[1] };

        // the choice menu and its button prefab
        GameObject button = Host.MakePrefab(Make("choiceButton", 0, 0, 20));
        button.AddComponent<CircleCollider2D>();
        Make("icon", 0, 0, 16).transform.parent = button.transform;
        button.AddComponent<ChoiceMenuBtn>().m_MoveTime = 1000f;
        GameObject menuObject = new GameObject("ChoiceMenu");
        // The menu object stays inactive while it is set up, so ChoiceMenu's Awake is held back
        // until SetActive(true) below, after m_Button, m_Radius and m_ChoiceSets are set.
        menuObject.SetActive(false);
        ChoiceMenu menu = menuObject.AddComponent<ChoiceMenu>();
        menu.m_Button = button;
        menu.m_Radius = 60;
        ChoiceMenu.ChoiceSet plants = new ChoiceMenu.ChoiceSet();
        plants.Name = "PotAPlant";
        plants.Icons = new[] { Host.MakeSprite("potA1", new Vector2(16, 16)), Host.MakeSprite("potA2", new Vector2(16, 16)) };
        menu.m_ChoiceSets = new[] { plants };
        menuObject.SetActive(true);
        new GameObject("IngameMenu").AddComponent<IngameMenu>().m_ChoiceMenu = menu;

        // the van with its workers, the storage and the plant
        GameObject vanObject = Make("van", -5, 0, 40, "van");
        vanObject.AddComponent<HomeObject>();
        Van van = vanObject.AddComponent<Van>();
        van.ParentField = road[0];
        van.m_UpgradeIcon = new GameObject("vanUpgradeIcon");
        van.m_spawnPrefabs = new[] { "workerA", "workerB", "worker" }.Select(name =>
        {
            GameObject prefab = Host.MakePrefab(Make(name, 0, 0, 15));
            prefab.AddComponent<Worker>();
            // The cast makes Select yield UnityEngine.Object, so ToArray builds the Object array
            // that m_spawnPrefabs is given.
            return (UnityEngine.Object)prefab;
        }).ToArray();
        Make("storage", 250, 0, 30, "storage").AddComponent<Storage>().m_BuildIcon = new GameObject("storageBuildIcon");
        Plant plant = Make("PotAPlant1", 50, -52, 30, "PotAPlant").AddComponent<Plant>();

        Host.Frames(2);
        Console.WriteLine("level " + Application.loadedLevelName + " started: " + GameWorld.Instance.IsLevelStarted);
        Print("start");

        Host.Click(plant.transform.position);
        Host.Advance(0.5f);
        Console.WriteLine("choice menu offers " + plant.AvailablePlantLevel + " types; picking type 2");
        // Buttons[1] is the menu's second button, the type 2 announced above.
        Host.Click(menu.Buttons[1].transform.position);
        float elapsed = 0;
        foreach (float at in new[] { 1f, 2f, 4f, 8f, 15f, 30f })
        {
            // Advance takes the time since the last check, so the steps are 1, 1, 2, 4, 7 and 15
            // seconds, 30 in all.
            Host.Advance(at - elapsed);
            elapsed = at;
            Print(at + " s");
        }
        Console.WriteLine("plant type: " + plant.PlantType + ", grown level " + plant.GrownLevel);
        Console.WriteLine("trophies: " + string.Join(", ", SaveManager.Instance.ProfileData.Trophies)
            + " (plants planted " + SaveManager.Instance.ProfileData.TrophyPlantCount + ")");
        foreach (string error in Host.Errors)
            Console.WriteLine("error: " + error);
    }

    /// <summary>
    /// Prints the five resource counts on one line, then one line per worker. The first matching
    /// state wins, so a worker at home shows only "at home" even while it is busy.
    /// </summary>
    static void Print(string when)
    {
        ResourceManager resources = ResourceManager.Instance;
        Console.WriteLine(when + ": " + string.Join(" ", new[] { ResourceType.Tool, ResourceType.Seed, ResourceType.Wood, ResourceType.Rock, ResourceType.Cash }
            .Select(type => type + " " + resources.GetResource(type))));
        foreach (Worker worker in UnityEngine.Object.FindObjectsOfType<Worker>())
            Console.WriteLine("  " + worker.name + " at " + worker.transform.position + (worker.IsAtHome ? " (at home)" : worker.WorkInProgress ? " (working)" : worker.Busy ? " (walking)" : ""));
    }
}

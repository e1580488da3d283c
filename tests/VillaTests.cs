/*
 * Builds the villa upgrade scene in code, then drives it with clicks, key presses and time
 * advances and checks the saved profile, window texts, visible designs and buy buttons. Each test
 * starts with Open, which resets the host through TestScene.Begin, writes money, the tutorial flag
 * and saved upgrades into the profile, and only then creates the scene. The helpers below find
 * objects by the names Open gives them, so a renamed object there breaks the lookups here. All
 * tests read and change one shared profile through Profile, and LoadProfile re-reads it to show
 * what was actually saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VillaTests
{
    /// <summary>
    /// Elements and Designs are parallel arrays: Designs[i] is the number of design children and
    /// choice icons for Elements[i]. For example, villaUpHouseBase gets villaUpHouseBase1 to
    /// villaUpHouseBase3, and villaUpFountain gets only villaUpFountain1.
    /// </summary>
    static readonly string[] Elements = { "villaUpHouseBase", "villaUpHouseRoof", "villaUpExtensionA", "villaUpExtensionB",
        "villaUpSignBoard", "villaUpBillboard", "villaUpFlags", "villaUpSmallSign", "villaUpFountain" };
    static readonly int[] Designs = { 3, 3, 3, 3, 2, 2, 2, 2, 1 };

    /// <summary>
    /// With size above zero the child is a size by size sprite; otherwise it is a bare object. The
    /// position is set after parenting, so pos is a world position whatever the parent's position
    /// is.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 pos, float size = 0)
    {
        GameObject go = size > 0 ? TestScene.Sprite(name, pos, size, size) : new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = pos;
        return go;
    }

    /// <summary>
    /// Gives the button a 40 by 40 sprite with a BoxCollider2D so Host.Click can hit it, plus a
    /// TextMesh label child. The behaviour T is added last, after the collider and label already
    /// exist.
    /// </summary>
    static GameObject Button<T>(GameObject parent, string name, Vector3 pos) where T : GuiBehavior
    {
        GameObject go = Child(parent, name, pos, 40);
        go.AddComponent<BoxCollider2D>();
        Child(go, name + "Label", pos).AddComponent<TextMesh>();
        go.AddComponent<T>();
        return go;
    }

    // The villa scene as Unity loads it: elements under the VillaMenu, the water, VillaGui with its children and prefabs.
    static VillaMenu Open(int money, bool tutorialSeen = true, params string[] upgrades)
    {
        // Begin runs first so the profile written next belongs to the fresh host, and it is filled
        // in before any villa object is created.
        TestScene.Begin("villa");
        SaveData profile = SaveManager.Instance.ProfileData;
        profile.VillaMoneyAmount = money;
        profile.VillaTutorialSeen = tutorialSeen;
        profile.Upgrades.AddRange(upgrades);
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        // With half-height 384 and aspect 4:3, the view covers 1024 by 768 centred on the origin
        // (half-width 384 × 4/3 = 512). That keeps button positions such as (450, 350) on screen.
        camera.orthographicSize = 384;
        camera.aspect = 4f / 3f;
        GameObject villa = new GameObject("villaUpgrades");
        // Each element gets its design children, each carrying VillaSubupgradeElement, before its
        // own VillaUpgradeElement is added.
        for (int i = 0; i < Elements.Length; i++)
        {
            GameObject element = Child(villa, Elements[i], Vector3.zero, 80);
            for (int d = 1; d <= Designs[i]; d++)
                Child(element, Elements[i] + d, Vector3.zero, 80).AddComponent<VillaSubupgradeElement>();
            element.AddComponent<VillaUpgradeElement>();
        }
        // VillaMenu is added only after every element and design child is in place under
        // villaUpgrades.
        VillaMenu menu = villa.AddComponent<VillaMenu>();
        // The water is a plain sprite found by name; the first test expects its renderer to be off
        // until the fountain is bought.
        TestScene.Sprite("villaFountainWater", new Vector3(-300, 100, 0));

        GameObject buy = Host.MakePrefab(TestScene.Sprite("villaBuyButton", Vector3.zero, 40, 40));
        buy.AddComponent<BoxCollider2D>();
        VillaUpgradeBuyButton buyButton = buy.AddComponent<VillaUpgradeBuyButton>();
        buyButton.m_BuySprite = Host.MakeSprite("buy", new Vector2(40, 40));
        buyButton.m_ChangeSprite = Host.MakeSprite("change", new Vector2(40, 40));

        GameObject choice = Host.MakePrefab(new GameObject("villaChoiceMenu"));
        // There is one choice set per element, named like the element, with Designs[i] icons, so
        // choice button n stands for design n+1.
        TestScene.AddChoiceMenu(choice, Elements.Select((e, i) => new ChoiceMenu.ChoiceSet { Name = e,
            Icons = Enumerable.Range(1, Designs[i]).Select(d => Host.MakeSprite(e + "Icon" + d, new Vector2(16, 16))).ToArray() }));

        GameObject tutorial = Host.MakePrefab(TestScene.Sprite("villaTutorial", new Vector3(0, -300, 0), 200, 60));
        Child(tutorial, "tutorialText", new Vector3(0, -300, 0)).AddComponent<TextMesh>();
        tutorial.AddComponent<Tutorial>();

        GameObject confirm = Host.MakePrefab(TestScene.Sprite("confirmMenu", new Vector3(0, 100, 0), 200, 100));
        Child(confirm, "confirmText", new Vector3(0, 120, 0)).AddComponent<TextMesh>();
        Button<GuiBehavior>(confirm, "confirmYesButton", new Vector3(-50, 80, 0));
        Button<GuiBehavior>(confirm, "confirmNoButton", new Vector3(50, 80, 0));
        confirm.AddComponent<ConfirmMenu>();

        GameObject gui = new GameObject("villaGui");
        // Components on an inactive object do not wake, so nothing under villaGui starts before
        // the prefab fields on VillaGui are assigned and the object is activated.
        gui.SetActive(false);
        GameObject summary = Child(gui, "villaSummaryWindow", new Vector3(-400, 350, 0));
        Child(summary, "villaPlayerMoney", new Vector3(-400, 340, 0)).AddComponent<TextMesh>();
        Child(summary, "villaPlayerName", new Vector3(-400, 360, 0)).AddComponent<TextMesh>();
        summary.AddComponent<VillaSummary>();
        GameObject fix = Child(gui, "villaFixWindow", new Vector3(0, 300, 0), 200);
        foreach (string text in new[] { "fixWindowName", "fixWindowCost", "fixWindowLevel" })
            Child(fix, text, new Vector3(0, 320, 0)).AddComponent<TextMesh>();
        Button<GuiBehavior>(fix, "fixWindowBuyButton", new Vector3(-60, 250, 0));
        Button<GuiBehavior>(fix, "fixWindowCancelButton", new Vector3(60, 250, 0));
        fix.AddComponent<VillaFixWindow>();
        Button<GuiBehavior>(gui, "villaMapButton", new Vector3(450, 350, 0));
        Button<GuiBehavior>(gui, "villaStoreButton", new Vector3(450, 300, 0));
        Button<GuiBehavior>(gui, "villaBackButton", new Vector3(450, 250, 0));
        VillaGui villaGui = gui.AddComponent<VillaGui>();
        villaGui.m_VillaUpgradeBuyButtonPrefab = buy;
        villaGui.m_VillaUpgradeChoiceMenuPefab = choice;
        villaGui.m_TutorialPrefab = tutorial;
        villaGui.m_ConfirmMenuPrefab = confirm;
        gui.SetActive(true);
        // One frame plus 0.4 seconds of time lets the scene finish starting before a test reads
        // any state.
        Host.Frame();
        Host.Advance(0.4f);
        return menu;
    }

    static SaveData Profile { get { return SaveManager.Instance.ProfileData; } }
    /// <summary>
    /// GameObject.Find returns only active objects, so these lookups fail on windows that are
    /// hidden.
    /// </summary>
    static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
    static Vector3 At(string name) { return GameObject.Find(name).transform.position; }
    static VillaUpgradeElement Element(string name) { return GameObject.Find(name).GetComponent<VillaUpgradeElement>(); }

    /// <summary>
    /// Lists the upgrade names whose buy button has its collider enabled, sorted alphabetically, so
    /// expected arrays follow name order rather than Elements order.
    /// </summary>
    static string[] Buttons()
    {
        return Object.FindObjectsOfType<VillaUpgradeBuyButton>().Where(b => b.collider2D.enabled).Select(b => b.Upgrade.name).OrderBy(n => n).ToArray();
    }

    /// <summary>
    /// Clicks the first buy button whose Upgrade has the given name, then waits 0.2 seconds for the
    /// fix window to respond.
    /// </summary>
    static void ClickBuyButton(string element)
    {
        Host.Click(Object.FindObjectsOfType<VillaUpgradeBuyButton>().First(b => b.Upgrade.name == element).transform.position);
        Host.Advance(0.2f);
    }

    /// <summary>
    /// level counts from 1, so ClickChoice(2) presses Buttons[1].
    /// </summary>
    static void ClickChoice(int level)
    {
        Host.Click(Object.FindObjectOfType<ChoiceMenu>().Buttons[level - 1].transform.position);
    }

    /// <summary>
    /// Joins the names of the enabled renderers under element that are the element itself or one of
    /// its designs, parent first. For example, "villaUpFountain villaUpFountain1" means both the
    /// base sprite and design 1 are visible.
    /// </summary>
    static string Shown(string element)
    {
        return string.Join(" ", GameObject.Find(element).GetComponentsInChildren<Renderer>()
            .Where(r => r.enabled && (r.GetComponent<VillaSubupgradeElement>() || r.GetComponent<VillaUpgradeElement>())).Select(r => r.gameObject.name));
    }

    [Fact]
    public void BuyingTheFountainInTheFixWindowPaysSavesAndRebuildsTheButtons()
    {
        // With 1000 cash only the fountain, house base and sign board have buttons; buying the
        // fountain for 300 should leave 700.
        Open(1000);
        Assert.Equal("Cash: 1000", Text("villaPlayerMoney"));
        Assert.Equal("Tester's villa", Text("villaPlayerName"));
        Assert.Equal(new[] { "villaUpFountain", "villaUpHouseBase", "villaUpSignBoard" }, Buttons());
        Assert.False(GameObject.Find("villaFountainWater").renderer.enabled);

        ClickBuyButton("villaUpFountain");
        Assert.Equal(new[] { "Fountain", "300", "1" }, new[] { Text("fixWindowName"), Text("fixWindowCost"), Text("fixWindowLevel") });
        Assert.Equal("villaUpFountain villaUpFountain1", Shown("villaUpFountain"));
        Host.Click(At("fixWindowBuyButton"));
        Host.Advance(0.4f);

        Assert.Equal(700, Profile.VillaMoneyAmount);
        Assert.Equal(new[] { "villaupfountain1" }, Profile.Upgrades);
        Assert.Equal("Cash: 700", Text("villaPlayerMoney"));
        Assert.Equal(1, Profile.TrophyVillaUpgrades);
        Assert.Contains("trophyRealVilla1", Profile.Trophies);
        Assert.True(GameObject.Find("villaFountainWater").renderer.enabled);
        Assert.Equal(new[] { "villaUpHouseBase", "villaUpSignBoard" }, Buttons());
        // A click away from the window at (-300, -150) must not change the money. LoadProfile then
        // shows that the spent money and the lowercase upgrade name were saved.
        Host.Click(new Vector3(-300, -150, 0));
        Assert.Equal(700, Profile.VillaMoneyAmount);
        SaveManager.Instance.LoadProfile();
        Assert.Equal(700, Profile.VillaMoneyAmount);
        Assert.Equal(new[] { "villaupfountain1" }, Profile.Upgrades);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ARequirementShowsItsButtonOnlyOnceBoughtThroughTheChoiceMenu()
    {
        Open(1000);
        // The count is set to 19 before one purchase, which the first test shows raising it by
        // one; the test then expects only trophyRealVilla2.
        Profile.TrophyVillaUpgrades = 19;
        Assert.DoesNotContain("villaUpHouseRoof", Buttons());

        ClickBuyButton("villaUpHouseBase");
        // Before any house design is owned, the fix window shows no level, its buy button is
        // disabled, and every buy button is hidden until a design is chosen.
        Assert.Equal("", Text("fixWindowLevel"));
        Assert.False(GameObject.Find("fixWindowBuyButton").collider2D.enabled);
        Assert.Empty(Buttons());
        ClickChoice(2);
        Assert.Equal(new[] { "House", "500", "2" }, new[] { Text("fixWindowName"), Text("fixWindowCost"), Text("fixWindowLevel") });
        Assert.Equal("villaUpHouseBase2", Shown("villaUpHouseBase"));
        Host.Click(At("fixWindowBuyButton"));
        Host.Advance(0.4f);

        Assert.Equal(500, Profile.VillaMoneyAmount);
        Assert.Equal(new[] { "villauphousebase2" }, Profile.Upgrades);
        Assert.Equal(2, Element("villaUpHouseBase").UpgradeLevel);
        Assert.Equal(new[] { "trophyRealVilla2" }, Profile.Trophies);
        Assert.Equal(0, Element("villaUpExtensionA").UpgradeLevel);
        // The roof button appears only once the house base has been bought.
        Assert.Equal(new[] { "villaUpFountain", "villaUpHouseBase", "villaUpHouseRoof", "villaUpSignBoard" }, Buttons());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheExtensionsFollowTheHouseAndRoofAndAChangeOfDesignCostsNothing()
    {
        // With roof design 2 owned, previewing extension A also shows extension B as design 2.
        // Buying it costs 800 (1000 to 200).
        Open(1000, true, "villauphousebase1", "villauphouseroof2", "villaupsignboard1", "villaupflags1");
        Assert.Equal("villaUpHouseBase1", Shown("villaUpHouseBase"));
        Assert.Equal(new[] { "villaUpBillboard", "villaUpExtensionA", "villaUpFountain", "villaUpHouseBase", "villaUpHouseRoof",
            "villaUpSignBoard", "villaUpSmallSign" }, Buttons());
        ClickBuyButton("villaUpExtensionA");
        Assert.Equal("villaUpExtensionB2", Shown("villaUpExtensionB"));
        Host.Click(At("fixWindowBuyButton"));
        Host.Advance(0.4f);
        Assert.Equal(new[] { 200, 1, 2 }, new[] { Profile.VillaMoneyAmount, Element("villaUpExtensionA").UpgradeLevel, Element("villaUpExtensionB").UpgradeLevel });
        Assert.Equal("villaUpExtensionA1", Shown("villaUpExtensionA"));

        // Moving the house from design 1 to 3 leaves money at 200 and the trophy count at 1. The
        // saved list drops villauphousebase1 and appends villauphousebase3, while extension A
        // follows the house to design 3.
        ClickBuyButton("villaUpHouseBase");
        ClickChoice(3);
        Assert.Equal("villaUpExtensionA3", Shown("villaUpExtensionA"));
        Host.Click(At("fixWindowBuyButton"));
        Host.Advance(0.4f);
        Assert.Equal(new[] { "villauphouseroof2", "villaupsignboard1", "villaupflags1", "villaupextensiona1", "villauphousebase3" }, Profile.Upgrades);
        Assert.Equal(new[] { 200, 1, 3 }, new[] { Profile.VillaMoneyAmount, Profile.TrophyVillaUpgrades, Element("villaUpExtensionA").UpgradeLevel });
        Assert.Equal("villaUpHouseBase3", Shown("villaUpHouseBase"));

        // Sign board design 2 should move the flags to level 2 and leave the billboard at 0. This
        // is checked straight after the click, without advancing time.
        ClickBuyButton("villaUpSignBoard");
        ClickChoice(2);
        Host.Click(At("fixWindowBuyButton"));
        Assert.Equal(new[] { 2, 0 }, new[] { Element("villaUpFlags").UpgradeLevel, Element("villaUpBillboard").UpgradeLevel });
        Assert.Equal("villaUpFlags villaUpFlags2", Shown("villaUpFlags"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CancellingAPreviewPutsTheSavedDesignsBack()
    {
        // The preview changes both the house and extension A. Cancelling must restore design 1 on
        // both, leave the money unchanged and disable the fix and choice buttons.
        Open(1000, true, "villauphousebase1", "villaupextensiona1");
        ClickBuyButton("villaUpHouseBase");
        ClickChoice(2);
        Assert.Equal("villaUpHouseBase2", Shown("villaUpHouseBase"));
        Assert.Equal("villaUpExtensionA2", Shown("villaUpExtensionA"));

        Host.Click(At("fixWindowCancelButton"));
        Host.Advance(0.4f);
        Assert.Equal("villaUpHouseBase1", Shown("villaUpHouseBase"));
        Assert.Equal("villaUpExtensionA1", Shown("villaUpExtensionA"));
        Assert.Equal(1, Element("villaUpHouseBase").UpgradeLevel);
        Assert.Equal(1000, Profile.VillaMoneyAmount);
        Assert.False(GameObject.Find("fixWindowBuyButton").collider2D.enabled);
        Assert.All(Object.FindObjectOfType<ChoiceMenu>().Buttons, b => Assert.False(b.collider2D.enabled));
        Assert.Equal(new[] { "villaUpFountain", "villaUpHouseBase", "villaUpHouseRoof", "villaUpSignBoard" }, Buttons());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheFirstVisitStartsTheTutorialOnlyWithEnoughMoney()
    {
        // Open runs twice, and each run resets the host. With 40 cash the tutorial shows
        // tut_villa_3 and the seen flag stays false; with 300 it shows tut_villa_1 and the flag is
        // saved.
        Open(40, false);
        Assert.Equal("tut_villa_3", Tutorial.Instance.CurrentInfo);
        Assert.False(Profile.VillaTutorialSeen);

        Open(300, false);
        Assert.Equal("tut_villa_1", Tutorial.Instance.CurrentInfo);
        SaveManager.Instance.LoadProfile();
        Assert.True(Profile.VillaTutorialSeen);
        // Buying the fountain at 300 spends all the money and moves the tutorial to tut_villa_5.
        ClickBuyButton("villaUpFountain");
        Host.Click(At("fixWindowBuyButton"));
        Assert.Equal("tut_villa_5", Tutorial.Instance.CurrentInfo);
        Assert.Equal(new[] { "villaupfountain1" }, Profile.Upgrades);
        Assert.Equal(0, Profile.VillaMoneyAmount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IsGotoVillaIsTrueOncePerProfileAndRefreshShowsTheSavedLevels()
    {
        // 40 cash is not enough for upgrades but 50 is. IsGotoVilla gives true only on its first
        // call once the money is enough, and VillaFirstTime is saved alongside.
        VillaMenu menu = Open(40);
        Assert.False(VillaMenu.HasEnoughMoneyForUpgrades());
        Assert.False(VillaMenu.IsGotoVilla());
        Assert.False(Profile.VillaFirstTime);

        Profile.VillaMoneyAmount = 50;
        Assert.True(VillaMenu.HasEnoughMoneyForUpgrades());
        Assert.True(VillaMenu.IsGotoVilla());
        Assert.False(VillaMenu.IsGotoVilla());
        SaveManager.Instance.LoadProfile();
        Assert.True(Profile.VillaFirstTime);

        // The upgrades are written straight into the profile, so RefreshUpgradeScreen must be
        // called to re-read them and update the shown designs and levels.
        Profile.Upgrades.Add("villaupfountain1");
        Profile.Upgrades.Add("villauphouseroof2");
        menu.RefreshUpgradeScreen();
        Assert.Equal(1, Element("villaUpFountain").UpgradeLevel);
        Assert.Equal("villaUpFountain villaUpFountain1", Shown("villaUpFountain"));
        Assert.Equal("villaUpHouseRoof2", Shown("villaUpHouseRoof"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheMapButtonOrEscapeLoadsTheLevelMenu()
    {
        // The map button loads levelMenu at once and removes villaGui. Escape needs one more frame
        // before the load is recorded.
        Open(1000);
        Host.Click(At("villaMapButton"));
        Assert.Equal(new[] { "levelMenu" }, Host.LoadedLevels);
        Assert.Null(GameObject.Find("villaGui"));

        Open(1000);
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(new[] { "levelMenu" }, Host.LoadedLevels);
        Assert.Empty(Host.Errors);
    }
}

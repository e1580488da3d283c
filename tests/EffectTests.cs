/*
 * Exercises effect components through a simulated host: each test builds scene objects, advances
 * game or real time with Host.Advance, and checks positions, alpha and scale with tolerances. The
 * helpers build a progress bar prefab, attach a component with its fields filled before it wakes,
 * and read alpha from a renderer's material color. Every test ends by asserting that Host.Errors
 * is empty, so any logged error fails it.
 */
using System;
using UnityEngine;
using Xunit;

public class EffectTests
{
    /// <summary>
    /// The bar and its GoldenBar child are both 40 wide and 8 high, so the golden bar's left edge
    /// sits 20 left of the bar's centre; the tests find the child by this name.
    /// </summary>
    static GameObject BarPrefab()
    {
        GameObject bar = Host.MakePrefab(TestScene.Sprite("ProgressBar", Vector3.zero, 40, 8));
        TestScene.Sprite("GoldenBar", Vector3.zero, 40, 8).transform.parent = bar.transform;
        bar.AddComponent<ProgressBar>();
        return bar;
    }

    /// <summary>
    /// The object is deactivated before AddComponent so that Unity delays the component's Awake
    /// until SetActive(true), which lets set fill its fields first.
    /// </summary>
    static T Wake<T>(GameObject go, Action<T> set) where T : Component
    {
        go.SetActive(false);
        T c = go.AddComponent<T>();
        set(c);
        go.SetActive(true);
        return c;
    }

    // The tutorial arrow with its light child.
    static TutorialArrow Arrow(out GameObject light)
    {
        GameObject go = TestScene.Sprite("TutorialArrow", Vector3.zero, 20, 40);
        GameObject l = TestScene.Sprite("ArrowLight", Vector3.zero, 20, 20);
        l.transform.parent = go.transform;
        light = l;
        return Wake<TutorialArrow>(go, t => t.m_ArrowLightTransform = l.transform);
    }

    static float A(GameObject go) { return go.renderer.material.color.a; }

    /// <summary>
    /// Only x and y are checked, each within tol on either side; z is ignored.
    /// </summary>
    static void Near(float x, float y, Vector3 p, float tol = 0.05f)
    {
        Assert.InRange(p.x, x - tol, x + tol);
        Assert.InRange(p.y, y - tol, y + tol);
    }

    // The bar stands 30 (creature) or 40 (stand) above, its golden bar grows from the left edge, then it is gone; Hide hides it at once, Show fades it in.
    [Fact]
    public void ProgressBarFillsFromLeftEdgeThenDestroysItself()
    {
        TestScene.Begin("a01");
        GameObject prefab = BarPrefab();
        GameObject a = (GameObject)UnityEngine.Object.Instantiate(prefab), b = (GameObject)UnityEngine.Object.Instantiate(prefab);
        a.GetComponent<ProgressBar>().ActivateProgressBar(new Vector3(100, 50, 0), 1f);
        b.GetComponent<ProgressBar>().ActivateProgressBar(new Vector3(100, 50, 0), 2f, true);
        Transform gold = a.transform.Find("GoldenBar"), goldB = b.transform.Find("GoldenBar");
        Near(100, 80, a.transform.position);
        Near(100, 90, b.transform.position);
        // At scale zero the golden bar sits at the left edge, x 100 minus half of 40.
        Near(80, 80, gold.position);
        Assert.Equal(0f, gold.localScale.x);
        ProgressBar barB = b.GetComponent<ProgressBar>();
        barB.Hide();
        Assert.Equal(0f, A(b));
        barB.Show();

        Host.Advance(0.5f);
        Assert.InRange(gold.localScale.x, 0.48f, 0.52f);
        // The golden bar's centre minus half its scaled 40-unit width must stay at x 80, so the
        // bar grows rightward from the left edge.
        Near(80, 80, gold.position - new Vector3(20 * gold.localScale.x, 0, 0));
        // At 1.04 s the 1-second bar a is destroyed, while the 2-second bar b is about half full
        // and fully faded back in after Show.
        Host.Advance(0.54f);
        Assert.True(a == null);
        Assert.True(b != null);
        Assert.Equal(1f, A(b));
        Assert.InRange(goldB.localScale.x, 0.5f, 0.55f);
        Host.Advance(1f);
        Assert.True(b == null);
        Assert.Empty(Host.Errors);
    }

    // With the setting on, an action shows a bar over the worker while it works; with it off, none.
    [Fact]
    public void ProgressBarShownDuringAnActionWhenTheSettingIsOn()
    {
        // Runs the same level twice, first with the setting off and then with it on.
        foreach (bool on in new[] { false, true })
        {
            TestScene.A01 level = TestScene.StartA01();
            Singleton<SaveManager>.Instance.ToggleProgressBars(on);
            level.Storage.m_ProgressBarPrefab = BarPrefab();
            Host.Click(level.Storage.transform.position);
            Host.Advance(5.5f);
            ProgressBar bar = UnityEngine.Object.FindObjectOfType<ProgressBar>();
            Assert.Equal(on, bar != null);
            if (on)
            {
                Worker worker = UnityEngine.Object.FindObjectOfType<Worker>();
                Near(worker.transform.position.x, worker.transform.position.y + 30, bar.transform.position);
                Host.Advance(4f);
                Assert.True(bar == null);
            }
            // Both branches reach 9.6 s in all (5.5 + 4 + 0.1, or 5.5 + 4.1), so the storage is
            // checked at the same moment either way.
            Host.Advance(on ? 0.1f : 4.1f);
            Assert.False(level.Storage.isDead());
            Assert.Empty(Host.Errors);
        }
    }

    // The arrow flies in, bobs to halfway while its light blinks, flies back fading, repeats in real time until hide().
    [Fact]
    public void TutorialArrowLoopsInRealTimeUntilHidden()
    {
        TestScene.Begin("a01");
        TutorialArrow arrow = Arrow(out GameObject light);
        GameObject go = arrow.gameObject;
        Assert.Equal(0f, A(go));
        // With the time scale at zero, every later movement must come from real time; Time.time
        // staying 0 at the end confirms that game time never ran.
        Time.timeScale = 0f;
        arrow.show(new Vector3(100, 100, 0), "S", null);
        Near(100, 140, go.transform.position);
        Assert.Equal(0.6f, go.transform.localScale.x, 3);
        // The first 0.3 s fades the arrow and its light in, and 0.9 s in all brings the arrow from
        // 40 above down onto the target.
        Host.Advance(0.3f);
        Assert.Equal(1f, A(go), 2);
        Assert.Equal(1f, A(light), 2);
        Host.Advance(0.6f);
        Near(100, 100, go.transform.position);
        // Each 0.62 s half bob moves 20 units, halfway back toward the start, while the light
        // fades out and then back in.
        Host.Advance(0.62f);
        Near(100, 120, go.transform.position, 0.3f);
        Assert.InRange(A(light), 0f, 0.04f);
        Host.Advance(0.62f);
        Near(100, 100, go.transform.position, 0.3f);
        Assert.InRange(A(light), 0.96f, 1f);
        // 1.24 s is one full bob, ending at the target; the next 0.92 s flies to the start fully
        // faded, and 0.92 s more begins a new loop at the target.
        Host.Advance(1.24f);
        Near(100, 100, go.transform.position, 0.3f);
        Host.Advance(0.92f);
        Near(100, 140, go.transform.position, 0.3f);
        Assert.InRange(A(go), 0f, 0.04f);
        Host.Advance(0.92f);
        Near(100, 100, go.transform.position, 0.3f);
        Assert.Equal(0f, Time.time);

        // Layer 8 is set on the arrow and its light child together; false returns both to layer 0.
        arrow.ChangeToGuiLayer(true);
        Assert.Equal(new[] { 8, 8 }, new[] { go.layer, light.layer });
        arrow.ChangeToGuiLayer(false);
        Assert.Equal(new[] { 0, 0 }, new[] { go.layer, light.layer });
        // After hide the arrow stays where it was and both alphas stay 0 for two more seconds.
        arrow.hide();
        Vector3 at = go.transform.position;
        Host.Advance(2f);
        Assert.Equal(at, go.transform.position);
        Assert.Equal(new[] { 0f, 0f }, new[] { A(go), A(light) });
        Assert.Empty(Host.Errors);
    }

    // Targets by subtype and directions by name or degrees (wrapped and mirrored) give the start 40 units out.
    [Fact]
    public void TutorialArrowTargetAndStartFollowSubTypeAndAngle()
    {
        TestScene.Begin("a01");
        TutorialArrow arrow = Arrow(out _);
        GameObject go = arrow.gameObject;
        // Per case, at holds the start x and y, then the target x and y after 0.9 s. E and 450
        // give the same start 40 to the left, -90 gives a start 40 to the right; PotPlant shifts
        // the target by (10,10), Van2 by (10,20) and Pier by (20,20) before the 40-unit start
        // offset.
        string[] dirs = { "E", "450", "-90", "N", "S", "S" }, subs = { null, null, null, "PotPlant", "Van2", "Pier" };
        float[][] at = { new[] { 60f, 100, 100, 100 }, new[] { 60f, 100, 100, 100 }, new[] { 140f, 100, 100, 100 },
            new[] { 110f, 70, 110, 110 }, new[] { 110f, 160, 110, 120 }, new[] { 120f, 160, 120, 120 } };
        for (int i = 0; i < dirs.Length; i++)
        {
            arrow.show(new Vector3(100, 100, 0), dirs[i], new Vector3(40, 40, 0), subs[i]);
            Near(at[i][0], at[i][1], go.transform.position);
            Host.Advance(0.9f);
            Near(at[i][2], at[i][3], go.transform.position);
            arrow.hide();
        }
        // A null target is treated as the origin, so S starts at (0, 40).
        arrow.show(null, "S", null);
        Near(0, 40, go.transform.position);
        Assert.Empty(Host.Errors);
    }

    // The van's indicator rests after the level starts, pulses when the finish button appears, stops on outro and finish, restarts from rest.
    [Fact]
    public void VanIndicatorPulsesFromRestAndStopsOnLevelEvents()
    {
        TestScene.Begin("a01");
        GameObject go = new GameObject("VanIndicator"), white = TestScene.Sprite("VanWhite", Vector3.zero), circle = TestScene.Sprite("VanCircle", Vector3.zero);
        white.AddComponent<FrameAssist>();
        white.transform.parent = circle.transform.parent = go.transform;
        Wake<VanIndicator>(go, v => { v.m_VanWhite = white; v.m_VanCircle = circle; });
        TestScene.A01 level = TestScene.BuildA01(false);
        level.Van.m_VanIndicator = go;
        Host.Click(level.Van.transform.position);
        // After 5 s of the level the indicator is at rest: frame 1, white transparent, circle at
        // 0.8, both renderers off.
        Host.Advance(5f);
        Assert.False(level.Van.isDead());
        Assert.Equal(1, white.GetComponent<FrameAssist>().Frame);
        Assert.Equal(0f, A(white));
        Assert.Equal(0.8f, circle.transform.localScale.x, 3);
        Assert.False(white.renderer.enabled || circle.renderer.enabled);

        level.Van.OnFinishButtonAppeared();
        Assert.True(white.renderer.enabled && circle.renderer.enabled);
        // One pulse lasts 1 s: white alpha goes 0, 0.5, 1, 0 and the circle scale 0.8, 1.0, 1.2,
        // 0.8 at 0, 0.25, 0.5 and 1 s.
        Host.Advance(0.25f);
        Assert.InRange(A(white), 0.45f, 0.55f);
        Assert.InRange(circle.transform.localScale.x, 0.98f, 1.02f);
        Host.Advance(0.25f);
        Assert.InRange(A(white), 0.95f, 1f);
        Assert.InRange(circle.transform.localScale.x, 1.18f, 1.2f);
        Host.Advance(0.5f);
        Assert.InRange(A(white), 0f, 0.05f);
        Assert.InRange(circle.transform.localScale.x, 0.8f, 0.82f);
        // Each event, fired 0.3 s into a pulse, resets the indicator to rest and hides it.
        foreach (GameEvent stop in new[] { GameEvent.OutroDialogue, GameEvent.LevelFinished })
        {
            level.Van.OnFinishButtonAppeared();
            Host.Advance(0.3f);
            Singleton<EventManager>.Instance.Trigger(stop, null);
            Host.Advance(0.3f);
            Assert.Equal(0f, A(white));
            Assert.Equal(0.8f, circle.transform.localScale.x, 3);
            Assert.False(white.renderer.enabled || circle.renderer.enabled);
        }
        // A second call 0.5 s into a pulse restarts it from rest, so 0.3 s later the values match
        // an early pulse rather than a late one.
        level.Van.OnFinishButtonAppeared();
        Host.Advance(0.5f);
        level.Van.OnFinishButtonAppeared();
        Assert.Equal(0f, A(white));
        Assert.Equal(0.8f, circle.transform.localScale.x, 3);
        Host.Advance(0.3f);
        Assert.InRange(A(white), 0.45f, 0.6f);
        Assert.InRange(circle.transform.localScale.x, 0.98f, 1.05f);

        Assert.Empty(Host.Errors);
    }

    // The alternate background and the mud start hidden; the switch hides the background and shows them.
    [Fact]
    public void M02SwitchShowsAlternateBackgroundAndMud()
    {
        TestScene.Begin("m02");
        GameObject bg = new GameObject("Background"), bgB = new GameObject("BackgroundB"), mud1 = new GameObject("Mud1"), mud2 = new GameObject("Mud2");
        // Wake fills the references before the controller's Awake, which leaves only the main
        // background active.
        Special_M02Controller c = Wake<Special_M02Controller>(new GameObject("M02"), m => { m.m_Background = bg; m.m_BackgroundB = bgB; m.m_PathMuds = new[] { mud1, mud2 }; });
        Assert.Equal(new[] { true, false, false, false }, new[] { bg.activeSelf, bgB.activeSelf, mud1.activeSelf, mud2.activeSelf });
        c.PerformM02Switch();
        Assert.Equal(new[] { false, true, true, true }, new[] { bg.activeSelf, bgB.activeSelf, mud1.activeSelf, mud2.activeSelf });
        Assert.Empty(Host.Errors);
    }

    // MoveSample goes 2 units along x and back from 0.1 s; RotateSample a quarter turn about x and back from 0.4 s.
    [Fact]
    public void SamplesMoveAndTurnBackAndForth()
    {
        TestScene.Begin("sample");
        GameObject mover = new GameObject("Mover"), turner = new GameObject("Turner");
        mover.transform.position = new Vector3(1, 2, 0);
        mover.AddComponent<MoveSample>();
        turner.AddComponent<RotateSample>();
        // Euler x lies between 0 and 360, so angles above 180 are shifted by -360 to read small
        // negative turns as near 0.
        Func<float> angle = () => turner.transform.eulerAngles.x > 180 ? turner.transform.eulerAngles.x - 360 : turner.transform.eulerAngles.x;
        // Cumulative times are 0.1, 0.4, 0.6, 1.1, 1.4, 2.1 and 2.4 s: x moves from 1 to 3 between
        // 0.1 and 1.1 s and back by 2.1 s, passing 2 at 0.6 s; the turn reaches 90 degrees at 1.4
        // s and 0 again at 2.4 s.
        Host.Advance(0.1f);
        Near(1, 2, mover.transform.position, 0.001f);
        Host.Advance(0.3f);
        Assert.Equal(0f, angle(), 3);
        Host.Advance(0.2f);
        Near(2, 2, mover.transform.position, 0.15f);
        Host.Advance(0.5f);
        Near(3, 2, mover.transform.position, 0.001f);
        Host.Advance(0.3f);
        Assert.Equal(90f, angle(), 1);
        Host.Advance(0.7f);
        Near(1, 2, mover.transform.position, 0.001f);
        Host.Advance(0.3f);
        Assert.Equal(0f, angle(), 1);
        Assert.Empty(Host.Errors);
    }

    // SampleInfo shows its two labels and a button that opens the iTween site.
    [Fact]
    public void SampleInfoShowsLabelsAndOpensTheSite()
    {
        TestScene.Begin("sample");
        new GameObject("Info").AddComponent<SampleInfo>();
        // One frame is needed for the GUI pass that records labels and buttons.
        Host.Frame();
        Assert.Equal(2, Host.GuiLabels.Count);
        Assert.StartsWith("iTween can spin", Host.GuiLabels[0]);
        Assert.StartsWith("iTween works with C#", Host.GuiLabels[1]);
        Assert.Empty(Host.OpenedUrls);
        // The click takes effect in the next frame, after which the opened URL is checked.
        Host.ClickGuiButton("http://itween.pixelplacement.com");
        Host.Frame();
        Assert.Equal(new[] { "http://itween.pixelplacement.com" }, Host.OpenedUrls);
        Assert.Empty(Host.Errors);
    }
}

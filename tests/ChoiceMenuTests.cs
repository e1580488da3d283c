using System.Linq;
using UnityEngine;
using Xunit;

public class ChoiceMenuTests
{
    static bool Shown(Component c) { return c.renderer.enabled; }

    // A click on the plant shows its two buttons round it; a choice builds that level and hides the menu.
    [Fact]
    public void AClickShowsTheButtonsRoundThePlantAndAChoiceBuildsIt()
    {
        TestScene.A01 a = TestScene.StartA01();
        ChoiceMenuBtn[] b = a.Menu.Buttons;

        Host.Click(a.Plant.transform.position);
        Host.Advance(0.2f);
        Assert.Same(a.Plant, a.Menu.Target);
        Assert.True(Vector3.Distance(new Vector3(-10, -52, 0), b[0].transform.position) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(110, -52, 0), b[1].transform.position) < 0.01f);
        Assert.True(Shown(b[0]) && Shown(b[1]) && b[0].Clickable && b[1].Clickable && b[1].collider2D.enabled);
        Assert.False(Shown(b[2]) || Shown(b[3]));
        Assert.Equal("PotAPlant2", (b[1].transform.FindChild("icon").renderer as SpriteRenderer).sprite.name);

        Host.Click(b[1].transform.position);
        Assert.Null(a.Menu.Target);
        Assert.False(b.Any(x => Shown(x) || x.collider2D.enabled));
        Worker w = Object.FindObjectOfType<Worker>();
        Assert.Same(a.Plant, w.TargetObj);
        TestScene.RunUntil(() => a.Plant.GrownLevel == 2);
        Assert.Empty(Host.Errors);
    }

    // A second click on the plant keeps the menu; a click elsewhere hides it and schedules nothing.
    [Fact]
    public void AClickElsewhereHidesTheMenu()
    {
        TestScene.A01 a = TestScene.StartA01();
        Host.Click(a.Plant.transform.position);
        Host.Advance(0.2f);
        Host.Click(a.Plant.transform.position);
        Assert.Same(a.Plant, a.Menu.Target);
        Assert.True(Shown(a.Menu.Buttons[0]));

        Host.Click(new Vector3(400, 300, 0));
        Assert.Null(a.Menu.Target);
        Assert.False(a.Menu.Buttons.Any(x => Shown(x)));
        Host.Advance(1);
        Assert.False(Object.FindObjectOfType<Worker>().Busy);
        Assert.Equal(3, ResourceManager.Instance.GetResource(ResourceType.Seed));
        Assert.Empty(Host.Errors);
    }

    // With no seeds the click shows the menu inactive; the seed a finished action gains makes it clickable, and the choice plants.
    [Fact]
    public void AnInactiveMenuTurnsActiveWhenTheGainsMakeItAffordable()
    {
        TestScene.A01 a = TestScene.StartA01();
        Obstacle pile = TestScene.Obj<Obstacle>("SeedPile", new Vector3(150, 52, 0), "seedResStandOne");
        Host.Frame();
        ResourceManager.Instance.ChangeResource(ResourceType.Seed, 0);
        Host.Click(pile.transform.position);
        Host.Advance(0.2f);

        Host.Click(a.Plant.transform.position);
        Host.Advance(0.2f);
        Assert.Same(a.Plant, a.Menu.Target);
        Assert.True(Shown(a.Menu.Buttons[0]));
        Assert.False(a.Menu.Buttons[0].Clickable || a.Menu.Buttons[1].Clickable);

        TestScene.RunUntil(() => !pile.isDead());
        Assert.Equal(1, ResourceManager.Instance.GetResource(ResourceType.Seed));
        Assert.True(a.Menu.Buttons[0].Clickable && a.Menu.Buttons[1].Clickable);
        Host.Advance(0.2f);
        Host.Click(a.Menu.Buttons[1].transform.position);
        Assert.Equal(0, ResourceManager.Instance.GetResource(ResourceType.Seed));
        TestScene.RunUntil(() => a.Plant.GrownLevel == 2);
        Assert.Empty(Host.Errors);
    }

    // A built switch stand beyond the unbuilt storage shows its menu inactive; once the storage is built the menu turns active with the current resource's button not clickable.
    [Fact]
    public void AnInactiveSwitchMenuTurnsActiveWithTheCurrentChoiceDisabled()
    {
        TestScene.A01 a = TestScene.StartA01();
        TestScene.Link(a.Road[5], TestScene.Field("Far", 300, 0));
        StandSwitch sw = a.SwitchStand(new Vector3(300, 2, 0), new Vector3(300, 10, 0), 1, "switchtypes", "tool seed wood", "switchstandinittype", "2");
        Host.Frame();
        Assert.Equal(1, sw.SwitchCurResId);
        ChoiceMenuBtn[] b = a.Menu.Buttons;

        Host.Click(a.Storage.transform.position);
        Host.Advance(0.2f);
        Host.Click(sw.transform.position);
        Assert.Same(sw, a.Menu.Target);
        Assert.True(Shown(b[0]) && Shown(b[1]) && Shown(b[2]));
        Assert.False(b[0].Clickable || b[1].Clickable || b[2].Clickable);

        TestScene.RunUntil(() => !a.Storage.isDead());
        Assert.True(b[0].Clickable && b[2].Clickable);
        Assert.False(b[1].Clickable);
        Host.Advance(0.2f);
        Host.Click(b[0].transform.position);
        Assert.Equal(0, sw.SwitchCurResId);
        Assert.Null(a.Menu.Target);
        Assert.Empty(Host.Errors);
    }

    // ShowWithPositionCheck turns a button that would end past the camera's edge (less 20) back inside the view, and gives up on a target past the edge.
    [Fact]
    public void ShowWithPositionCheckKeepsTheButtonsInView()
    {
        TestScene.A01 a = TestScene.StartA01();
        Camera.main.orthographicSize = 56.25f;
        a.Menu.ShowWithPositionCheck(a.Plant, true, 2, 0, "PotAPlant");
        Host.Advance(0.2f);
        Assert.True(Vector3.Distance(new Vector3(-10, -52, 0), a.Menu.Buttons[0].transform.position) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(50, -112, 0), a.Menu.Buttons[1].transform.position) < 0.01f);
        // A target past the edge: the retries end and the three buttons are shown.
        a.Menu.ShowWithPositionCheck(a.Storage, true, 3, 0, "PotAPlant");
        Assert.True(Shown(a.Menu.Buttons[2]));
        Assert.Empty(Host.Errors);
    }
}

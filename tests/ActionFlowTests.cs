/*
 * Drives the a01 level through Host clicks and time steps to check how one worker takes a clicked
 * action: it walks out, works, and either carries its gains to a built storage or adds them at
 * once. It also checks that a click the player cannot afford is refused, and that a second click
 * waits behind the first. Each test builds the scene with TestScene, polls state with RunUntil and
 * ends by asserting Host.Errors is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ActionFlowTests
{
    static ResourceManager Res { get { return ResourceManager.Instance; } }

    // A click on a wood pile sends the worker; it walks, works getWorkTime(), carries the wood to the storage, goes home.
    [Fact]
    public void AClickedPileIsWorkedAndItsGainsCarriedToTheStorage()
    {
        TestScene.A01 a = TestScene.StartA01();
        a.Storage.makeAlive();
        Obstacle pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, 52, 0), "woodRes");
        Host.Frame();
        List<object> finished = new List<object>();
        // Collects each ObjectActionFinish payload bound to the van; the test later expects
        // exactly one entry, the pile, and still only one after the trip home.
        EventManager.Instance.Bind(GameEvent.ObjectActionFinish, a.Van, finished.Add);
        Worker w = TestScene.TheWorker();
        Vector3 start = w.transform.position;

        Host.Click(pile.transform.position);
        Assert.True(w.Busy);
        Assert.Same(pile, w.TargetObj);
        // Two half-second steps, each compared with the previous position, show the worker keeps
        // moving along the way rather than jumping to the pile.
        Host.Advance(0.5f);
        Vector3 walked = w.transform.position;
        Assert.NotEqual(start, walked);
        Host.Advance(0.5f);
        Assert.NotEqual(walked, w.transform.position);
        // RunUntil returns the time at which its condition first held, so the gap to workEnd below
        // is the length of the work alone.
        float workStart = TestScene.RunUntil(() => w.WorkInProgress);
        Assert.Equal(a.SideField, w.ParentField);
        // While the work runs the pile reads as dead; isDead turning false is what marks the end
        // of the work here.
        Assert.True(pile.isDead());
        float workEnd = TestScene.RunUntil(() => !pile.isDead());
        // The 0.05 s margin either side of 1.5 s allows for the frame steps RunUntil advances by.
        Assert.InRange(workEnd - workStart, 1.45f, 1.55f);
        Assert.Same(pile, Assert.Single(finished));
        // With the storage built, the gain sits in slot 2 of the carried costs as 2 and wood stays
        // at 5; only the drop at the storage's road field (Road[5]) raises it to 7.
        Assert.Equal(new[] { 0, 0, 2, 0, 0 }, w.CarriedObjectCosts);
        Assert.Equal(5, Res.GetResource(ResourceType.Wood));
        Assert.Same(a.Storage, w.TargetObj);

        TestScene.RunUntil(() => !w.isCarrying());
        Assert.Equal(a.Road[5], w.ParentField);
        Assert.Equal(7, Res.GetResource(ResourceType.Wood));
        TestScene.RunUntil(() => w.IsAtHome);
        Assert.Equal(a.Road[0], w.ParentField);
        Assert.False(w.Busy);
        Assert.Single(finished);
        Assert.Empty(Host.Errors);
    }

    // Without a built storage the gains are added when the work ends, and the worker goes straight home.
    [Fact]
    public void WithoutABuiltStorageTheGainsAreAddedAtOnce()
    {
        TestScene.A01 a = TestScene.StartA01();
        Obstacle pile = TestScene.Obj<Obstacle>("WoodPile", new Vector3(150, 52, 0), "woodRes");
        Host.Frame();
        Worker w = TestScene.TheWorker();

        Host.Click(pile.transform.position);
        // With no built storage, the same 2 wood lands as the work ends (5 to 7), nothing is
        // carried and the worker has no target left.
        TestScene.RunUntil(() => !pile.isDead());
        Assert.Equal(7, Res.GetResource(ResourceType.Wood));
        Assert.False(w.isCarrying());
        Assert.Null(w.TargetObj);
        TestScene.RunUntil(() => w.IsAtHome);
        Assert.True(a.Storage.isDead());
        Assert.Empty(Host.Errors);
    }

    // A click the player cannot afford sends nobody, pays nothing, queues nothing and shows the missing resource's subtitle.
    [Fact]
    public void AnUnaffordableClickSendsNobodyAndShowsTheSubtitle()
    {
        TestScene.A01 a = TestScene.StartA01();
        Worker w = TestScene.TheWorker();
        // After this call wood reads 1, less than the storage's price, so the click below must be
        // refused.
        Res.ChangeResource(ResourceType.Wood, 1);

        Host.Click(a.Storage.transform.position);
        Assert.False(w.Busy);
        Assert.False(a.Storage.Chained);
        Assert.Equal(1, Res.GetResource(ResourceType.Wood));
        Assert.Equal(IngameSubtitles.SubtitleType.NoWood, IngameMenu.Instance.CurrentSubtitle);

        // Raising wood to 5 and waiting 4.1 s must change nothing: the refused click left no
        // queued task, the storage stays unbuilt, no wood is taken and the subtitle is cleared.
        Res.ChangeResource(ResourceType.Wood, 5);
        Host.Advance(4.1f);
        Assert.True(w.IsAtHome);
        Assert.True(a.Storage.isDead());
        Assert.Equal(5, Res.GetResource(ResourceType.Wood));
        Assert.Equal(IngameSubtitles.SubtitleType.None, IngameMenu.Instance.CurrentSubtitle);
        Assert.Empty(Host.Errors);
    }

    // Two clicks in a row: the second is paid at once and chained; the one worker does it right after the first, then goes home.
    [Fact]
    public void TwoClicksGiveTheOneWorkerTwoTasksInOrder()
    {
        TestScene.A01 a = TestScene.StartA01();
        Worker w = TestScene.TheWorker();
        // Choice index 1 for the plant; the 0.2 s step lets the worker take that task before the
        // storage click arrives.
        a.Choose(a.Plant, 1);
        Host.Advance(0.2f);
        Host.Click(a.Storage.transform.position);
        Assert.Same(a.Plant, w.TargetObj);
        Assert.True(a.Storage.Chained);
        // Both clicks are paid when made: the storage's wood and the plant's seed are already gone
        // while the worker is still on the first task.
        Assert.Equal(3, Res.GetResource(ResourceType.Wood));
        Assert.Equal(2, Res.GetResource(ResourceType.Seed));

        bool wentHome = false;
        // wentHome is OR-ed on every poll, so even a one-frame arrival at home between the two
        // tasks would be caught.
        TestScene.RunUntil(() => { wentHome |= w.IsAtHome; return a.Plant.GrownLevel == 2; });
        Assert.False(wentHome);
        Assert.True(a.Storage.isDead());
        Assert.False(a.Storage.Chained);
        Assert.Same(a.Storage, w.TargetObj);
        TestScene.RunUntil(() => { wentHome |= w.IsAtHome; return !a.Storage.isDead(); });
        Assert.False(wentHome);
        Assert.Equal(a.Road[5], w.ParentField);
        TestScene.RunUntil(() => w.IsAtHome);
        Assert.Equal(3, Res.GetResource(ResourceType.Wood));
        Assert.Empty(Host.Errors);
    }
}

/*
 * Builds small field graphs with TestScene and checks which routes PathfindingManager.FindPath
 * gives a walker or a swimmer. The cases are dead obstacles, restricted fields, water, and a
 * pier's boat crossing. Walk turns a path into start-to-destination names, or null when there is
 * no path. Each test ends by requiring that Host.Errors stayed empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PathfindingTests
{
    /// <summary>
    /// m_CanTravelOnWater is the flag that decides whether water fields are open to the creature.
    /// </summary>
    static Worker Walker(bool swims = false)
    {
        Worker w = TestScene.Sprite(swims ? "Swimmer" : "Walker", new Vector3(0, -500, 0), 10, 20).AddComponent<Worker>();
        w.m_CanTravelOnWater = swims;
        return w;
    }

    /// <summary>
    /// The path is a chain whose Head is the destination, and enumerating it runs back toward the
    /// start, so each name is inserted at the front to give start-first order, such as "S U0 U1 U2
    /// D".
    /// </summary>
    static string Walk(Field start, Field destination, CreatureBase creature)
    {
        PathfindingManager.Path path = PathfindingManager.Instance.FindPath(start, destination, creature);
        if (path == null)
            return null;
        Assert.Same(destination, path.Head);
        List<string> names = new List<string>();
        foreach (Field field in path)
            names.Insert(0, field.name);
        return string.Join(" ", names);
    }

    // The path goes around a field a dead obstacle blocks and straight on once it is alive; Head is the destination
    [Fact]
    public void FindPathGoesAroundABlockedField()
    {
        TestScene.Begin("a01");
        Field[] row = TestScene.Line("S", "M", "D");
        Field u0 = TestScene.Field("U0", 0, 50), u1 = TestScene.Field("U1", 50, 50), u2 = TestScene.Field("U2", 100, 50);
        TestScene.Link(row[0], u0);
        TestScene.Link(u0, u1);
        TestScene.Link(u1, u2);
        TestScene.Link(u2, row[2]);
        TestScene.Link(u1, row[1]);
        // The rock sits on M at x 50. It blocks M until makeAlive is called further down.
        Obstacle rock = TestScene.Obj<Obstacle>("Rock", new Vector3(50, 0, 0), "woodRes");
        Worker walker = Walker();
        PathfindingManager.Path path = PathfindingManager.Instance.FindPath(row[0], row[2], walker);
        // The detour S-U0-U1-U2-D is four steps of 50, which gives the asserted cost of 200, and
        // the second link back from the destination is U2.
        Assert.Equal(200f, path.TotalCost, 1);
        Assert.Same(u2, path.Tail.Head);
        Assert.Equal("S U0 U1 U2 D", Walk(row[0], row[2], walker));
        rock.makeAlive();
        Assert.Equal("S M D", Walk(row[0], row[2], walker));
        Assert.Empty(Host.Errors);
    }

    // no path where the way is walled off; a dead obstacle on the destination itself does not stop the way
    [Fact]
    public void FindPathGivesNullWhenWalledOff()
    {
        TestScene.Begin("a01");
        Field[] row = TestScene.Line("S", "W", "D", "E");
        Field apart = TestScene.Field("Apart", 0, 300);
        TestScene.Obj<Obstacle>("Wall", new Vector3(50, 0, 0), "woodRes");
        TestScene.Obj<Obstacle>("Pile", new Vector3(100, 0, 0), "woodRes");
        Worker walker = Walker();
        // Wall on W cuts S off from D, and Apart has no links at all, so both walks give null.
        Assert.Null(Walk(row[0], row[2], walker));
        Assert.Null(Walk(row[0], apart, walker));
        // Pile sits on D, yet E still reaches it because D is the destination. Going on from E to
        // S must pass through D and then W, and that fails.
        Assert.Equal("E D", Walk(row[3], row[2], walker));
        Assert.Null(Walk(row[3], row[0], walker));
        Assert.Empty(Host.Errors);
    }

    // water fields are crossed only by a creature that can travel on water
    [Fact]
    public void OnlySwimmersCrossWater()
    {
        TestScene.Begin("a01");
        Field s = TestScene.Field("S", 0, 0), water = TestScene.Field("Water", 50, 0, true), d = TestScene.Field("D", 100, 0),
            l0 = TestScene.Field("L0", 0, -50), l1 = TestScene.Field("L1", 50, -50), l2 = TestScene.Field("L2", 100, -50);
        TestScene.Link(s, water);
        TestScene.Link(water, d);
        TestScene.Link(s, l0);
        TestScene.Link(l0, l1);
        TestScene.Link(l1, l2);
        TestScene.Link(l2, d);
        Worker walker = Walker(), swimmer = Walker(true);
        Assert.Equal("S L0 L1 L2 D", Walk(s, d, walker));
        Assert.Equal("S Water D", Walk(s, d, swimmer));
        // This rock blocks L1, which leaves the water field as the only way, and only the swimmer
        // may use it.
        TestScene.Obj<Obstacle>("Rock", new Vector3(50, -50, 0), "woodRes");
        Assert.Null(Walk(s, d, walker));
        Assert.Equal("S Water D", Walk(s, d, swimmer));
        Assert.Empty(Host.Errors);
    }

    // a restricted field is crossed only when its object stands on the start or the destination and needs more than one actor
    [Fact]
    public void RestrictedFieldsOpenOnlyForTheirObject()
    {
        TestScene.Begin("a01");
        Field[] row = TestScene.Line("S", "R", "D");
        Field other = TestScene.Field("Other", 0, 200);
        // The gate stands on Other, which is neither end of the walk, so R stays shut at first.
        Obstacle gate = TestScene.Obj<Obstacle>("Gate", new Vector3(0, 200, 0), "heavyGate", 1);
        row[1].m_RestrictFor = gate;
        Worker walker = Walker();
        Assert.Null(Walk(row[0], row[2], walker));
        // Moving the gate onto the destination, and then onto the start, opens R each time. The
        // switch to woodRes below shuts it again.
        gate.ParentField = row[2];
        Assert.Equal("S R D", Walk(row[0], row[2], walker));
        gate.ParentField = row[0];
        Assert.Equal("S R D", Walk(row[0], row[2], walker));
        gate.switchSubType("woodRes", false, false);
        Assert.Null(Walk(row[0], row[2], walker));
        Assert.Empty(Host.Errors);
    }

    // with a pier in the level a boat's crossing blocks walkers until the boat is there; swimmers cross anyway
    [Fact]
    public void PierCrossingBlocksUntilTheBoatComes()
    {
        TestScene.Begin("a01");
        Field[] row = TestScene.Line("Back", "Dock", "Landing", "Shore");
        Boat boat = new GameObject("Boat").AddComponent<Boat>();
        boat.m_Dock = row[1];
        boat.m_Landing = row[2];
        Worker walker = Walker(), swimmer = Walker(true);
        // A frame lets the new Boat and fields start before the first query. With no pier yet, the
        // Dock-Landing crossing is open.
        Host.Frame();
        Assert.Equal("Dock Landing Shore", Walk(row[1], row[3], walker));
        TestScene.Field("PierField", 0, 100);
        TestScene.Obj<Pier>("Pier", new Vector3(0, 100, 0), "pier");
        // Once a Pier exists and a frame has passed, the crossing is shut to the walker in both
        // directions.
        Host.Frame();
        Assert.Null(Walk(row[1], row[3], walker));
        Assert.Null(Walk(row[3], row[0], walker));
        Assert.Equal("Dock Landing Shore", Walk(row[1], row[3], swimmer));
        // Spawning the boat opens the crossing again, so the walker can go the whole way from
        // Shore back to Back.
        boat.spawnBoat(true);
        Assert.Equal("Shore Landing Dock Back", Walk(row[3], row[0], walker));
        Assert.Empty(Host.Errors);
    }
}

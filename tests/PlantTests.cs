/*
 * Plays out planting in the a01 test level. TestScene.StartA01 or BuildA01 sets the level up,
 * a.Choose picks a menu entry for a plant, and TestScene.RunUntil advances frames until the plant
 * reaches the wanted level. The asserts then read the plant's type and frame, the Seed count from
 * ResourceManager, and the trophy counters in SaveManager's profile. Which of these values move
 * tells paid planting, free type changes, damage and watering apart.
 */
using UnityEngine;
using Xunit;

public class PlantTests
{
    static SaveData Profile { get { return SaveManager.Instance.ProfileData; } }

    // The level's AvailablePlants gives PotA level 2; the click opens the menu, the choice plants PotAPlant2; the 20th planting gives the trophy.
    [Fact]
    public void AChoiceInTheMenuPlantsThatType()
    {
        TestScene.A01 a = TestScene.StartA01();
        // The count is set to 19 so that this one planting brings it to 20, which unlocks the
        // first trophyRealPlants tier and shows as progress 1.
        Profile.TrophyPlantCount = 19;
        Assert.Equal(2, a.Plant.AvailablePlantLevel);

        // Entry 1 is the level 2 plant. a01 starts with 3 seeds and this planting pays one, which
        // leaves 2.
        a.Choose(a.Plant, 1);
        TestScene.RunUntil(() => a.Plant.GrownLevel == 2);
        Assert.Equal("PotAPlant2", a.Plant.PlantType);
        Assert.Equal(2, TestScene.Frame(a.Plant));
        Assert.Equal(2, ResourceManager.Instance.GetResource(ResourceType.Seed));
        Assert.Equal(20, Profile.TrophyPlantCount);
        Assert.Contains("trophyRealPlants1", Profile.Trophies);
        Assert.Equal(1, SocialManager.Instance.GetProgress("trophyRealPlants"));
        Assert.True(a.Plant.CanChangeType);
        Assert.Empty(Host.Errors);
    }

    // A plant of level 1 tagged "water" is planted at once, kept over a reload, and a Waterguy waters it.
    [Fact]
    public void AWaterPlantIsPlantedAtOnceThenWateredByAWaterguy()
    {
        TestScene.Begin("a01");
        Plant plant = null;
        System.Action<TestScene.A01> more = l => { plant = TestScene.Obj<Plant>("WaterAPlant1", new Vector3(150, 52, 0), "WaterAPlant"); l.WaterStand(); };
        TestScene.A01 a = TestScene.BuildA01(more);
        Assert.Equal(1, plant.AvailablePlantLevel);

        // A level 1 water plant skips the menu. The click plants it at once, and it ends on frame
        // 1, still dead until it is watered.
        Host.Click(plant.transform.position);
        Assert.Null(a.Menu.Target);
        TestScene.RunUntil(() => TestScene.Frame(plant) == 1);
        Assert.Equal(1, Profile.TrophyPlantCount);
        Assert.True(plant.isDead());

        // Reload rebuilds the level with the same extra objects, and the plant's frame and dead
        // state come back with it.
        a = TestScene.Reload(more);
        Assert.Equal(1, TestScene.Frame(plant));
        Assert.True(plant.isDead());
        Worker worker = Object.FindObjectOfType<Worker>();
        Waterguy guy = Object.FindObjectOfType<Waterguy>();
        // These values are read before watering to show that watering neither pays seeds nor
        // counts as a planting.
        int seeds = ResourceManager.Instance.GetResource(ResourceType.Seed), planted = Profile.TrophyPlantCount;

        Host.Click(plant.transform.position);
        // The click books the Waterguy and leaves the Worker free.
        Assert.True(guy.Busy);
        Assert.False(worker.Busy);
        TestScene.RunUntil(() => TestScene.Frame(plant) == 5);
        Assert.False(plant.isDead());
        Assert.Equal(2, guy.GetWater());
        Assert.Equal(1, Profile.TrophyWateringCount);
        Assert.Equal(planted, Profile.TrophyPlantCount);
        Assert.Equal(seeds, ResourceManager.Instance.GetResource(ResourceType.Seed));
        Assert.Empty(Host.Errors);
    }

    // A grown plant of two types changes type for free and without a trophy count.
    [Fact]
    public void AGrownPlantChangesTypeForFree()
    {
        TestScene.A01 a = TestScene.StartA01();
        a.Choose(a.Plant, 1);
        TestScene.RunUntil(() => a.Plant.GrownLevel == 2);
        Assert.True(a.Plant.CanChangeType);
        int planted = Profile.TrophyPlantCount;

        Host.Click(a.Plant.transform.position);
        // A short advance comes before the buttons are checked. Entry 0, the level 1 type, is
        // clickable, and entry 1, matching the plant's current level 2, is not.
        Host.Advance(0.2f);
        Assert.True(a.Menu.Buttons[0].Clickable);
        Assert.False(a.Menu.Buttons[1].Clickable);
        Host.Click(a.Menu.Buttons[0].transform.position);
        TestScene.RunUntil(() => a.Plant.GrownLevel == 1);
        Assert.Equal("PotAPlant1", a.Plant.PlantType);
        Assert.Equal(1, TestScene.Frame(a.Plant));
        // Seeds are still 2, the same as after the first planting, so the change cost nothing.
        Assert.Equal(2, ResourceManager.Instance.GetResource(ResourceType.Seed));
        Assert.Equal(planted, Profile.TrophyPlantCount);
        Assert.True(a.Plant.CanChangeType);
        Assert.Empty(Host.Errors);
    }

    // DamageMe (as an attacker calls it) closes the plant's menu and sets it back unplanted; planting again pays and counts again.
    [Fact]
    public void DamageSetsThePlantBack()
    {
        TestScene.A01 a = TestScene.StartA01();
        a.Choose(a.Plant, 1);
        TestScene.RunUntil(() => a.Plant.GrownLevel == 2);
        Host.Advance(0.5f);
        Host.Click(a.Plant.transform.position);
        Assert.Same(a.Plant, a.Menu.Target);

        Assert.True(a.Plant.IsDamageable());
        // IsAttacked is set by hand, and BeforeDamageMe is called before DamageMe because it is
        // the call that closes the open menu.
        a.Plant.IsAttacked = true;
        a.Plant.BeforeDamageMe();
        Assert.Null(a.Menu.Target);
        a.Plant.DamageMe();
        Assert.Equal("PotAPlant0", a.Plant.PlantType);
        Assert.Equal(0, TestScene.Frame(a.Plant));
        Assert.False(a.Plant.CanChangeType);
        Assert.False(a.Plant.IsAttacked);

        Host.Advance(0.5f);
        a.Choose(a.Plant, 0);
        // Planting again pays, taking seeds from 2 to 1, and the trophy count goes from 1 to 2.
        Assert.Equal(1, ResourceManager.Instance.GetResource(ResourceType.Seed));
        TestScene.RunUntil(() => a.Plant.GrownLevel == 1);
        Assert.Equal(1, TestScene.Frame(a.Plant));
        Assert.Equal(2, Profile.TrophyPlantCount);
        Assert.Empty(Host.Errors);
    }
}

/*
 * Runs a plant plot through three modes: empty, grown to a chosen level, and water plant waiting
 * to be watered. scheduleAction and BuildByChoice pick a level, through the choice menu when more
 * than one is available, and OnActionFinish commits it, counts trophies and, for water-tagged
 * balance data, switches to the Water subtype. While m_CanChangeType is set, the plant counts as
 * dead unless attacked, costs nothing, uses the original creature list and work animation, and
 * ignores goals, so a new type can be chosen. DamageMe puts every mode field back to the empty
 * plot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Plant : Obstacle
{
    //<fields>
    private int m_GrownLevel;
    /// <summary>
    /// Level picked from the choice menu; it becomes m_GrownLevel only when the action finishes.
    /// </summary>
    private int m_SelectedGrownLevel;
    private bool m_CanChangeType;
    /// <summary>
    /// Once the type is locked, a plant that can't change type no longer gets the choice menu from
    /// scheduleAction.
    /// </summary>
    private bool m_TypeLocked;
    /// <summary>
    /// m_DeadFrame and m_LivingFrame are the frames meaning dead and alive; isDead compares the
    /// current frame with m_DeadFrame.
    /// </summary>
    private int m_DeadFrame;
    private int m_LivingFrame;
    private bool m_IsWaterPlant;
    /// <summary>
    /// Highest level this plant may grow to in the current level, parsed in Start; a value of 1
    /// means no choice is offered.
    /// </summary>
    private int m_AvailablePlantLevel;
    private string m_originalBalanceID;
    /// <summary>
    /// Copy of the creature requirements taken in Start, before any subtype switch, and returned
    /// while the type can change.
    /// </summary>
    private Dictionary<HumanResourceType, int> m_OriginalCreatureTypesList;
    private string m_originalWorkAnimation;
    //</fields>


    //<properties>
    public bool CanChangeType
    {
        get
        {
            return this.m_CanChangeType;
        }
        set
        {
            m_CanChangeType = value;
        }
    }

    public int GrownLevel
    {
        get
        {
            return this.m_GrownLevel;
        }
        set
        {
            this.m_GrownLevel = value;
        }
    }

    public int AvailablePlantLevel
    {
        get
        {
            return this.m_AvailablePlantLevel;
        }
    }

    public string OriginalBalanceID
    {
        get
        {
            return this.m_originalBalanceID;
        }
    }

    public string PlantType
    {
        get
        {
            // An original balance ID X at grown level 2 gives the string X2.
            return this.m_originalBalanceID + this.m_GrownLevel.ToString();
        }
    }
    //</properties>


    //<methods>
    protected override void Start()
    {
        this.m_GrownLevel = 0;
        this.m_SelectedGrownLevel = 0;
        this.m_CanChangeType = false;
        this.m_DeadFrame = 0;
        this.m_LivingFrame = 1;
        this.m_IsWaterPlant = false;
        // In scene c04, a plot that already shows a grown frame starts locked yet changeable and
        // raises its goal event through a zero-delay Invoke instead of inside Start.
        if (Application.loadedLevelName == "c04" && this.m_FrameAssist.Frame > 0)
        {
            this.m_TypeLocked = true;
            this.m_CanChangeType = true;
            Invoke("C04_registerGoal", 0f);
        }
        base.Start();
        // These originals are kept before any switchSubType call, because Load, DamageMe and the
        // CanChangeType overrides fall back on them.
        this.m_originalBalanceID = this.m_LevelObject.BalanceID;
        this.m_OriginalCreatureTypesList = new Dictionary<HumanResourceType, int>();
        this.m_originalWorkAnimation = this.m_LevelObject.Balance.WorkAnim;
        foreach (KeyValuePair<HumanResourceType, int> keyValuePair in this.m_CreatureTypesList)
        {
            this.m_OriginalCreatureTypesList.Add(keyValuePair.Key, keyValuePair.Value);
        }
        string balanceID = this.m_LevelObject.BalanceID;
        // The plant name is the balance ID minus its last five characters, the length of "plant";
        // those characters are not checked.
        string plantName = balanceID.Substring(0, balanceID.Length - "plant".Length);
        // AvailablePlants holds space-separated name and level pairs, so "x 3 y 2" gives level 3
        // for a plant named x (case-insensitive), and no match leaves 1.
        string[] availablePlants = Singleton<LevelManager>.Instance.CurrentLevel.AvailablePlants.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        this.m_AvailablePlantLevel = 1;
        for (int i = 0; i < availablePlants.Length; i += 2)
        {
            if (string.Equals(plantName, availablePlants[i], StringComparison.OrdinalIgnoreCase))
            {
                // A name at the end without a level makes availablePlants[i + 1] out of range.
                this.m_AvailablePlantLevel = Utils.ToInt(availablePlants[i + 1], 1);
                break;
            }
        }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["grownLevel"] = this.m_GrownLevel;
        ctx["selectedGrownLevel"] = this.m_SelectedGrownLevel;
        ctx["canChangeType"] = this.m_CanChangeType;
        ctx["deadFrame"] = this.m_DeadFrame;
        ctx["livingFrame"] = this.m_LivingFrame;
        ctx["isWaterPlant"] = this.m_IsWaterPlant;
        ctx["typeLocked"] = this.m_TypeLocked;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        this.m_GrownLevel = Convert.ToInt32(ctx["grownLevel"]);
        this.m_CanChangeType = Convert.ToBoolean(ctx["canChangeType"]);
        this.m_SelectedGrownLevel = Convert.ToInt32(ctx["selectedGrownLevel"]);
        this.m_DeadFrame = Convert.ToInt32(ctx["deadFrame"]);
        this.m_LivingFrame = Convert.ToInt32(ctx["livingFrame"]);
        this.m_IsWaterPlant = Convert.ToBoolean(ctx["isWaterPlant"]);
        this.m_TypeLocked = Convert.ToBoolean(ctx["typeLocked"]);
        // A loaded water plant switches back to its Water subtype, and its creature counters are
        // reset.
        if (this.m_IsWaterPlant)
        {
            this.switchSubType(this.m_originalBalanceID + "Water", false, false);
            this.resetCreatureCounters();
        }
    }

    /// <summary>
    /// m_CanChangeType is false only while ObjectActionFinish is being triggered, so the overrides
    /// report the normal, non-changeable state during that call.
    /// </summary>
    private void C04_registerGoal()
    {
        this.m_CanChangeType = false;
        Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
        this.m_CanChangeType = true;
    }

    public override bool isDead()
    {
        // Dead means showing the dead frame, or waiting for a new type choice while not under
        // attack.
        return this.m_FrameAssist.Frame == this.m_DeadFrame || (this.m_CanChangeType && !IsAttacked);
    }

    public void BuildByChoice(int level)
    {
        this.m_SelectedGrownLevel = level;
        // Water-plant frames sit four above the plain level frames, so choosing level 2 on a
        // changeable water plant shows frame 6.
        if (this.m_CanChangeType && this.m_IsWaterPlant)
        {
            this.m_LivingFrame = level + 4;
        }
        else
        {
            this.m_LivingFrame = level;
        }
        // Calls the base scheduling directly, skipping this class's override so the menu logic is
        // not entered again.
        base.scheduleAction();
    }

    protected override void ShowInactiveChoiceMenu()
    {
        // The passive menu only appears for plants that offer more than one level and are not
        // water plants.
        if (this.AvailablePlantLevel != 1 && !this.m_IsWaterPlant)
        {
            IngameMenu.Instance.ChoiceMenu.Show(this, false);
        }
    }

    protected override void scheduleAction()
    {
        ChoiceMenu choiceMenu = IngameMenu.Instance.ChoiceMenu;
        // Order matters: a changeable plant always gets the menu; a locked one only reschedules
        // while water is still owed; an unlocked single-level plant builds level 1 straight away;
        // any other plant gets the menu.
        if (this.m_CanChangeType)
        {
            choiceMenu.Show(this, true);
            return;
        }
        if (this.m_TypeLocked)
        {
            if (this.m_IsWaterPlant && this.getRemainingWaterCost() != 0)
            {
                base.scheduleAction();
            }
            return;
        }
        if (this.AvailablePlantLevel == 1)
        {
            this.BuildByChoice(1);
            return;
        }
        choiceMenu.Show(this, true);
    }

    public override void OnCreatureArrived(CreatureBase creature)
    {
        // Both branches end with m_TypeLocked true, so the first creature to arrive fixes the
        // plant's type.
        if (!this.m_TypeLocked || this.m_CanChangeType)
        {
            this.m_TypeLocked = true;
        }
        base.OnCreatureArrived(creature);
    }

    protected override void OnActionFinish()
    {
        // The menu choice is committed before base.OnActionFinish runs.
        this.m_GrownLevel = this.m_SelectedGrownLevel;
        base.OnActionFinish();

        // Only a normal planting counts toward TrophyPlantCount, not a re-choice of type or a
        // watering; the tiers unlock when the count reaches exactly 20, 100 or 250.
        if (!this.CanChangeType && !this.m_IsWaterPlant)
        {
            SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
            ++profileData.TrophyPlantCount;
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealPlants", 1);
            int trophyPlantCount = profileData.TrophyPlantCount;
            if (trophyPlantCount == 20)
            {
                profileData.UnlockTrophy("trophyRealPlants", 1);
            }
            else if (trophyPlantCount == 100)
            {
                profileData.UnlockTrophy("trophyRealPlants", 2);
            }
            else if (trophyPlantCount == 250)
            {
                profileData.UnlockTrophy("trophyRealPlants", 3);
            }
        }
        // Water-tagged balance data turns the plant into a water plant: the current frame becomes
        // the dead frame and the living frame sits four above, so frame 2 gives dead 2 and living
        // 6.
        if (this.m_LevelObject.Balance.SpecialTag == "water")
        {
            this.m_DeadFrame = this.m_FrameAssist.Frame;
            this.m_LivingFrame = this.m_FrameAssist.Frame + 4;
            this.m_IsWaterPlant = true;
            this.switchSubType(this.m_originalBalanceID + "Water", false, false);
        }
        else if (this.m_IsWaterPlant)
        {
            if (!this.CanChangeType)
            {
                SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
                ++profileData.TrophyWateringCount;
                Singleton<SocialManager>.Instance.ReportAchievement("trophyRealWatering", 1);
                int trophyWateringCount = profileData.TrophyWateringCount;
                if (trophyWateringCount == 10)
                {
                    profileData.UnlockTrophy("trophyRealWatering", 1);
                }
                else if (trophyWateringCount == 100)
                {
                    profileData.UnlockTrophy("trophyRealWatering", 2);
                }
                else if (trophyWateringCount == 250)
                {
                    profileData.UnlockTrophy("trophyRealWatering", 3);
                }
            }
            // While water is still owed the counters reset for the next watering trip; once fully
            // watered, a multi-level plant becomes changeable so its type can be chosen.
            if (this.getRemainingWaterCost() != 0)
            {
                this.resetCreatureCounters();
            }
            else if (this.AvailablePlantLevel > 1)
            {
                this.m_CanChangeType = true;
                this.resetCreatureCounters();
            }
        }
        else if (this.AvailablePlantLevel > 1)
        {
            // A plain plant with more than one available level also becomes changeable after its
            // action finishes.
            this.m_CanChangeType = true;
            this.resetCreatureCounters();
        }

        Singleton<EventManager>.Instance.Trigger(GameEvent.PlantActionFinished, this);
    }

    protected override int getLivingOverlayFrame()
    {
        return this.m_LivingFrame;
    }

    protected override int getLivingFrame()
    {
        return this.m_LivingFrame;
    }

    public override string getObjectWorkAnimation()
    {
        if (this.m_CanChangeType)
        {
            return this.m_originalWorkAnimation;
        }
        return base.getObjectWorkAnimation();
    }

    public override int[] getObjectCosts()
    {
        if (this.m_CanChangeType)
        {
            // A changeable plant costs nothing: five zeroed cost slots.
            return new int[5];
        }
        return base.getObjectCosts();
    }

    public override int[] getObjectSpecialCosts()
    {
        if (this.m_CanChangeType)
        {
            return new int[5];
        }
        return base.getObjectSpecialCosts();
    }

    public override Dictionary<HumanResourceType, int> getCreatureTypesList()
    {
        if (this.m_CanChangeType)
        {
            return this.m_OriginalCreatureTypesList;
        }
        return base.getCreatureTypesList();
    }

    public override bool IgnoreGoal()
    {
        return this.m_CanChangeType;
    }

    /// <summary>
    /// Only a plot that shows a grown frame, above zero, can be damaged.
    /// </summary>
    public override bool IsDamageable()
    {
        return this.m_FrameAssist.Frame > 0;
    }

    public override void BeforeDamageMe()
    {
        ChoiceMenu choiceMenu = IngameMenu.Instance.ChoiceMenu;
        // Closes the choice menu if it is open for this plant, before the plant is reset.
        if (choiceMenu.Target == this)
        {
            choiceMenu.Hide();
        }
    }

    public override void DamageMe()
    {
        // Resets to an empty plot: grown level 0, living frame 1, dead frame 0, original subtype,
        // type flags and water state cleared, then the base damage runs.
        this.makeDead();
        this.m_GrownLevel = 0;
        this.m_LivingFrame = 1;
        this.m_DeadFrame = 0;
        this.switchSubType(this.m_originalBalanceID, true, false);
        this.m_TypeLocked = false;
        this.m_CanChangeType = false;
        this.m_IsWaterPlant = false;
        this.m_HasWater = 0;
        base.DamageMe();
    }
    //</methods>


}

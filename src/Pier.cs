/*
 * Runs a pier whose level decides how many boats exist. Start reads the level cap from the current
 * level data and restores the level and built state from the displayed frame. setLevel then
 * toggles the build and upgrade icons, unlocks pier trophies at levels 1 and 2, and spawns boats
 * up to the level. The built flag is saved and loaded, and becomes true after the first finished
 * action, which makes the pier passable through isRunThrough.
 */
using System;
using UnityEngine;

public class Pier : LevelingObstacle
{
    //<fields>
    public Boat[] m_BoatBase;
    public GameObject m_BuildIcon;
    public GameObject m_UpgradeIcon;
    private bool m_bPierBuilt;
    //</fields>


    //<methods>
    protected override void Awake()
    {
        GameWorld.Instance.PiersPresent = true;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        Utils.SetVisible(this.m_UpgradeIcon, false);
        Utils.SetVisible(this.m_BuildIcon, false);
        this.m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.PierLev;
        // Any frame above zero means the pier already stands in the scene.
        this.m_bPierBuilt = (this.m_FrameAssist.Frame > 0);
        this.setLevel(this.m_FrameAssist.Frame, true);
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["pierBuilt"] = this.m_bPierBuilt;
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        // Load can only set the flag to true; a saved false leaves the value Start derived from
        // the frame.
        if (Convert.ToBoolean(ctx["pierBuilt"]))
        {
            this.m_bPierBuilt = true;
        }
    }

    protected override void OnActionFinish()
    {
        if (!this.m_bPierBuilt)
        {
            this.m_bPierBuilt = true;
        }
        base.OnActionFinish();
    }

    protected override void setLevel(int level, bool init)
    {
        base.setLevel(level, init);
        switch (level)
        {
            case 1:
                Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPier", 1);
                Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealPier", 1);
                break;
            case 2:
                Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPier", 2);
                Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealPier", 2);
                break;
        }
        if (this.m_level > 0)
        {
            Utils.SetVisible(this.m_BuildIcon, false);
            if (this.isDead())
            {
                // A dead pier switches to the next level's subtype: at level 2 the ID becomes the
                // original balance ID followed by "3", and the upgrade icon shows.
                this.switchSubType(this.m_originalBalanceID + (level + 1).ToString(), false, false);
                Utils.SetVisible(this.m_UpgradeIcon, true);
            }
            else
            {
                Utils.SetVisible(this.m_UpgradeIcon, false);
            }
        }
        else
        {
            Utils.SetVisible(this.m_BuildIcon, true);
        }
        this.spawnBoats(init);
    }

    private void spawnBoats(bool dontMakeReachable = false)
    {
        // Boats at indices 0 to m_level-1 are spawned, and ones already spawned are skipped, so a
        // later upgrade only adds the new boats; m_BoatBase must hold at least m_level entries.
        for (int i = 0; i < this.m_level; i++)
        {
            if (!this.m_BoatBase[i].isSpawned())
            {
                this.m_BoatBase[i].spawnBoat(dontMakeReachable);
            }
        }
    }

    public override bool isRunThrough()
    {
        return this.m_bPierBuilt;
    }
    //</methods>


}

/*
 * Runs a stand that can produce one of several resource kinds and lets the player pick which one.
 * Start clones one hidden generated-resource object per kind, reads the allowed kinds and the
 * upgrade tier from dynamic fields, and lays out one icon per kind around a wheel. Once the stand
 * is built, the switching-hour flag is set. From then on BuildByChoice spins the wheel and rotates
 * the icons to the chosen slot, respawnResource activates the matching object, and costs drop to
 * zero. Deconstruction through setLevel restores the wheel and icon layout and clears the flag.
 */
using UnityEngine;
using System;

public class StandSwitch : Stand
{
    public GameObject m_ToolResPrefab = null;
    public GameObject m_SeedResPrefab = null;
    public GameObject m_WoodResPrefab = null;
    public GameObject m_RockResPrefab = null;
    public GameObject m_SwitchWheelA = null;
    public GameObject m_SwitchWheelB = null;
    public GameObject m_SwitchWheelAnim = null;
    public GameObject m_SwitchIcon = null;

    /// <summary>
    /// One pre-built generated-resource object per kind; switchGeneratedResource activates exactly
    /// one of them as m_GenResObject.
    /// </summary>
    private ObjectBase m_ToolGenResObject = null;
    private ObjectBase m_SeedGenResObject = null;
    private ObjectBase m_WoodGenResObject = null;
    private ObjectBase m_RockGenResObject = null;
    /// <summary>
    /// Set once the stand is built, either by Start with a nonzero frame or by
    /// OnActionFinishInternal, and cleared on deconstruction. While set, choices are free and spin
    /// the wheel instead of scheduling work.
    /// </summary>
    private bool m_SwitchingHour = false;
    /// <summary>
    /// Zero-based slot index into m_AvailableResources for the chosen kind; -1 means no choice.
    /// </summary>
    private int m_switchCurResId = -1;
    /// <summary>
    /// Resource code per wheel slot: tool 0, seed 1, rock 2, wood 3. These match the icon frames
    /// and the cases in switchGeneratedResource.
    /// </summary>
    private int[] m_AvailableResources = null;
    private int m_AvailableLevels = 0;
    private GameObject[] m_Icons = null;
    private Vector3[] m_IconsInitPositions = null;

    /// <summary>
    /// Start index into the position tables for a wheel with 2, 3 or 4 kinds, looked up as
    /// m_IconIdx[count - 2]. Each icon takes one x,y pair, so 2 kinds use entries 0 to 3, 3 kinds
    /// use 4 to 9, and 4 kinds use 10 to 17, filling the 18-entry tables.
    /// </summary>
    private int[] m_IconIdx = new int[] {0, 4, 10};
    /// <summary>
    /// Icon x,y pairs used while the stand frame is 0. m_IconLivePositions holds the pairs used for
    /// any other frame and after the stand is built.
    /// </summary>
    private int[] m_IconDeadPositions = new int[] {11, 74, 33, 73, 15, 64, 34, 71, 15, 84, 20, 60, 34, 70, 22, 86, 9, 73};
    private int[] m_IconLivePositions = new int[] {31, 61, 31, 80, 32, 60, 42, 78, 22, 75, 32, 58, 44, 72, 30, 82, 19, 69};

    /// <summary>
    /// Reports the choice only during switching hour, so before the stand is built it is -1 even if
    /// an initial type was configured.
    /// </summary>
    public int SwitchCurResId
    {
        get {
            if (m_SwitchingHour) {
                return m_switchCurResId;
            } else {
                return -1;
            }
        }
    }

    public int[] AvailableResources
    {
        get { return m_AvailableResources; }
    }

    public int AvailableLevels
    {
        get { return m_AvailableLevels; }
    }

    override protected void Start()
    {
        m_maxLevel = 1;
        // Each kind gets its own clone at the placeholder generated resource's position, hidden
        // until switchGeneratedResource activates it.
        m_ToolGenResObject = (Instantiate(m_ToolResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_SeedGenResObject = (Instantiate(m_SeedResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_WoodGenResObject = (Instantiate(m_WoodResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_RockGenResObject = (Instantiate(m_RockResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
        m_ToolGenResObject.gameObject.SetActive(false);
        m_SeedGenResObject.gameObject.SetActive(false);
        m_WoodGenResObject.gameObject.SetActive(false);
        m_RockGenResObject.gameObject.SetActive(false);

        // Tier-one subtypes are the default. A switchstandlevel of 2, 3 or 4 replaces them below,
        // and any other value keeps tier one.
        m_ToolGenResObject.switchSubType("toolResStandOne", false, true);
        m_SeedGenResObject.switchSubType("seedResStandOne", false, true);
        m_WoodGenResObject.switchSubType("woodResStandOne", false, true);
        m_RockGenResObject.switchSubType("rockResStandOne", false, true);

        m_SwitchingHour = false;
        m_switchCurResId = -1;

        // Sort order comes from the stand's y position and the level sort point scaled by the
        // renderer's half-height. Wheels draw one above that value and icons two above, so icons
        // sit on top of the wheel.
        float ext = renderer.bounds.extents.y;
        int sortOrder = -(int)(transform.position.y - m_LevelObject.SortPoint.y * ext);
        m_SwitchWheelA.renderer.sortingOrder = sortOrder + 1;
        m_SwitchWheelAnim.renderer.sortingOrder = sortOrder + 1;
        m_SwitchWheelB.renderer.sortingOrder = sortOrder + 1;

        DynamicFields df = GetComponent<DynamicFields>();
        if (df != null) {

            if (df.HasField("switchstandlevel")) {
                int switchlevel = Utils.ToInt(df.GetValue("switchstandlevel"), 0);
                if (switchlevel == 2) {                    
                    m_ToolGenResObject.switchSubType("toolResStandTwo", false, true);
                    m_SeedGenResObject.switchSubType("seedResStandTwo", false, true);
                    m_WoodGenResObject.switchSubType("woodResStandTwo", false, true);
                    m_RockGenResObject.switchSubType("rockResStandTwo", false, true);
                }
                else if (switchlevel == 3) {
                    m_ToolGenResObject.switchSubType("toolResStandThree", false, true);
                    m_SeedGenResObject.switchSubType("seedResStandThree", false, true);
                    m_WoodGenResObject.switchSubType("woodResStandThree", false, true);
                    m_RockGenResObject.switchSubType("rockResStandThree", false, true);
                }
                else if (switchlevel == 4) {
                    m_ToolGenResObject.switchSubType("toolResStandFour", false, true);
                    m_SeedGenResObject.switchSubType("seedResStandFour", false, true);
                    m_WoodGenResObject.switchSubType("woodResStandFour", false, true);
                    m_RockGenResObject.switchSubType("rockResStandFour", false, true);
                }
            }

            if (df.HasField("switchtypes")) {
                // switchtypes is a space-separated list such as "tool wood rock", and its count
                // sizes every per-slot array below.
                string[] switchResources = df.GetValue("switchtypes").Split(new char[] {' '});

                m_AvailableLevels = switchResources.Length;
                m_Icons = new GameObject[m_AvailableLevels];
                m_IconsInitPositions = new Vector3[m_AvailableLevels];
                m_AvailableResources = new int[m_AvailableLevels];

                // Valid for 2 to 4 kinds. The wheel sprite frame uses the same count - 2 offset,
                // so a three-kind wheel shows frame 1.
                int pointLPosition = m_IconIdx[m_AvailableLevels - 2];
                m_SwitchWheelA.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
                m_SwitchWheelB.GetComponent<FrameAssist>().Frame = m_AvailableLevels - 2;
                
                for (int i = 0; i < m_AvailableLevels; i++) {
                    // Slot 0 reuses the scene icon. Other slots are clones parented to the stand
                    // with unit scale, so their local positions match the tables.
                    if (i == 0) {                    
                        m_Icons[0] = m_SwitchIcon;
                    } else {
                        m_Icons[i] = Instantiate(m_SwitchIcon, gameObject.transform.position, Quaternion.identity) as GameObject;
                        m_Icons[i].transform.parent = gameObject.transform;
                        m_Icons[i].transform.localScale = new Vector3(1, 1, 1);
                    }

                    string switchRes = switchResources[i].ToLower();
                    // Names are compared case-insensitively. An unrecognized name leaves the icon
                    // frame unchanged and the slot at the array default 0, the tool code.
                    if (switchRes == "tool") {
                        m_Icons[i].GetComponent<FrameAssist>().Frame = 0;
                        m_AvailableResources[i] = 0;
                    } else if (switchRes == "seed") {
                        m_Icons[i].GetComponent<FrameAssist>().Frame = 1;
                        m_AvailableResources[i] = 1;
                    } else if (switchRes == "wood") {
                        m_Icons[i].GetComponent<FrameAssist>().Frame = 3;
                        m_AvailableResources[i] = 3;
                    } else if (switchRes == "rock") {
                        m_Icons[i].GetComponent<FrameAssist>().Frame = 2;
                        m_AvailableResources[i] = 2;
                    }

                    // Frame 0 reads the first table, otherwise the second. x is the table value
                    // minus 54 and y is the negated value plus 54, so a pair (31, 61) gives local
                    // position (-23, -7).
                    if (m_FrameAssist.Frame == 0) {
                        m_Icons[i].transform.localPosition = new Vector3(
                                            m_IconDeadPositions[pointLPosition] - 54,
                                            -m_IconDeadPositions[pointLPosition + 1] + 54,
                                            transform.position.z
                                        );
                    } else {
                        m_Icons[i].transform.localPosition = new Vector3(
                                            m_IconLivePositions[pointLPosition] - 54,
                                            -m_IconLivePositions[pointLPosition + 1] + 54,
                                            transform.position.z
                                        );
                    }
                    
                    m_Icons[i].SetActive(true);
                    m_Icons[i].renderer.sortingOrder = sortOrder + 2;

                    // Remembered so setLevel can put the icons back after deconstruction.
                    m_IconsInitPositions[i] = m_Icons[i].transform.localPosition;

                    // Advance to the next x,y pair for the next slot.
                    pointLPosition += 2;
                }            
            } else {
                Debug.LogError("SwitchStand error: no switchtypes value set");
            }

            if (df.HasField("switchstandinittype")) {
                // The field is one-based, so a value of 1 selects slot 0; switchIcons then rotates
                // the icon frames to start at that slot.
                m_switchCurResId = Utils.ToInt(df.GetValue("switchstandinittype"), 0) - 1;
                switchIcons();
            }
        }

        // The placeholder is destroyed and the tool object takes its place as the generated
        // resource until switchGeneratedResource swaps in the chosen kind.
        Destroy(m_GeneratedResource);
        m_GeneratedResource = m_ToolGenResObject.gameObject;
        
        // Frame 0 is the unbuilt stand, so wheel A shows and all four objects are made alive. Any
        // other frame counts as already built, so wheel B shows and switching hour starts.
        if (m_FrameAssist.Frame == 0) {
            m_SwitchWheelA.SetActive(true);
            m_ToolGenResObject.makeAlive();
            m_SeedGenResObject.makeAlive();
            m_WoodGenResObject.makeAlive();
            m_RockGenResObject.makeAlive();
        }
        else {
            m_SwitchWheelB.SetActive(true);
            m_SwitchingHour = true;
        }

        m_ToolGenResObject.setOwnedByStand(this);
        m_SeedGenResObject.setOwnedByStand(this);
        m_WoodGenResObject.setOwnedByStand(this);
        m_RockGenResObject.setOwnedByStand(this);

        // Called last, after the generated resource has been replaced and every per-slot array is
        // filled.
        base.Start();
    }

    public override void  Save(StateContext ctx)
    {
        base.Save(ctx);
        // An unbuilt stand saves -1 even if an initial type was configured, because the choice is
        // stored only in switching hour.
        if (m_SwitchingHour) {
            ctx["choice"] = m_switchCurResId;
        } else {
            ctx["choice"] = -1;
        }
    }

    public override void  Load(StateContext ctx)
    {
        // A non-negative saved choice marks a built stand. Before base.Load restores the rest,
        // icons move to their built positions, rotate to the choice and wheel B shows.
        m_switchCurResId = Convert.ToInt32(ctx["choice"]);
        if (m_switchCurResId >= 0) {
            OnActionFinishInternal();
        }
        base.Load(ctx);
    }

    public override bool isDead()
    {
        // Counts as dead whenever it is not under attack.
        return !m_IsAttacked;
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        // Runs after the base handling, so a finished action, the build included, moves the stand
        // into switching hour.
        OnActionFinishInternal();
    }

    protected void OnActionFinishInternal()
    {
        // Walks the built-stand table the same way Start does, one x,y pair per icon.
        int pointLPosition = m_IconIdx[m_AvailableLevels - 2];
        for (int i = 0; i < m_Icons.Length; i++) {
            m_Icons[i].transform.localPosition = new Vector3(
                                m_IconLivePositions[pointLPosition] - 54,
                                -m_IconLivePositions[pointLPosition + 1] + 54,
                                transform.position.z
                            );
            pointLPosition += 2;
        }
        switchIcons();

        m_SwitchingHour = true;
        m_SwitchWheelA.SetActive(false);
        m_SwitchWheelB.SetActive(true);
    }

    protected override void setLevel(int level, bool init)
    {
        // Stand deconstructed
        if (level == 0 && level < m_level) {
            // Only a drop from a higher level to 0 takes this branch. A level-0 call on an unbuilt
            // stand goes straight to base.setLevel.
            m_SwitchWheelA.SetActive(true);
            m_SwitchWheelB.SetActive(false);

            for (int i = 0; i < m_Icons.Length; i++) {
                m_Icons[i].transform.localPosition = m_IconsInitPositions[i];
            }

            // Clearing the flag makes choices schedule work again and restores the base costs.
            m_SwitchingHour = false;
            switchIcons();

        } else if (level > 0) {
            // Every call with a positive level adds one to the built-switches counter.
            GameWorld.Instance.TrophySwitchesBuilt += 1;
        }
        base.setLevel(level, init);
    }

    /// <summary>
    /// Rotates icon frames so slot i shows the kind at (i + choice) modulo the slot count. With 3
    /// kinds and choice 2, slots 0, 1, 2 show kinds 2, 0, 1, which puts the chosen kind in slot 0.
    /// With hide set, icons are also deactivated until endSwitchSpin shows them.
    /// </summary>
    private void switchIcons(bool hide = false)
    {
        int choice = 0;
        for (int i = 0; i < m_Icons.Length; i++) {
            if (hide) {
                m_Icons[i].gameObject.SetActive(false);
            }
            choice = i + m_switchCurResId;
            // One subtraction is enough while both i and the choice are below the slot count.
            if (choice >= m_AvailableLevels) {
                choice -= m_AvailableLevels;
            }
            m_Icons[i].GetComponent<FrameAssist>().Frame = m_AvailableResources[choice];
        }
    }

    private void doTheWheelSwitch()
    {
        // Plays the half-second spin. Wheel B gives way to the animated wheel, icons hide and
        // re-rotate, and spawning stops.
        m_SwitchWheelB.gameObject.SetActive(false);
        m_SwitchWheelAnim.gameObject.SetActive(true);
        switchIcons(true);

        stopRespawn();

        // Cancelling a pending end restarts the 0.5 s timer when choices come quickly, so
        // endSwitchSpin runs once, after the last one.
        if (IsInvoking("endSwitchSpin")) {
            CancelInvoke("endSwitchSpin");
        }

        Invoke("endSwitchSpin", 0.5f);
    }

    private void endSwitchSpin()
    {
        // Restores wheel B and the icons; spawning resumes only if the current generated resource
        // is alive.
        m_SwitchWheelB.gameObject.SetActive(true);
        m_SwitchWheelAnim.gameObject.SetActive(false);

        for (int i = 0; i < m_Icons.Length; i++) {
            m_Icons[i].gameObject.SetActive(true);
        }
        
        if (!m_GenResObject.isDead()) {
            restartSpawn();
        }
    }

    public void BuildByChoice(int level)
    {
        // Choices arrive one-based and are converted to the slot index.
        level--;
        m_switchCurResId = level;

        // In switching hour the choice applies at once. Otherwise base.scheduleAction runs
        // directly, bypassing this class's override that would reopen the choice menu.
        if (m_SwitchingHour) {
            doTheWheelSwitch();
            Singleton<AudioManager>.Instance.PlayFX("g_stand_switchable_switch", transform);

            SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
            saveData.TrophySwitcherCount += 1;
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealSwitches", 1);
            // Trophy tiers unlock only when the count equals exactly 10, 100 or 250.
            switch (saveData.TrophySwitcherCount) {
                case 10:    saveData.UnlockTrophy("trophyRealSwitches", 1); break;
                case 100:   saveData.UnlockTrophy("trophyRealSwitches", 2); break;
                case 250:   saveData.UnlockTrophy("trophyRealSwitches", 3); break;
            }
            GameWorld.Instance.TrophySwitchesMade = true;
        } else {
            base.scheduleAction();
        }
    }

    override protected void ShowInactiveChoiceMenu()
    {
        // Passing false opens the choice menu in its inactive form.
        IngameMenu.Instance.ChoiceMenu.Show(this, false);
    }

    override protected void scheduleAction()
    {
        // Scheduling opens the choice menu in its active form instead of starting work directly.
        ChoiceMenu choiceMenu = IngameMenu.Instance.ChoiceMenu;
        choiceMenu.Show(this, true);
    }

    override protected void switchGeneratedResource()
    {
        // All four are hidden first, so only the chosen kind stays active.
        m_ToolGenResObject.gameObject.SetActive(false);
        m_SeedGenResObject.gameObject.SetActive(false);
        m_WoodGenResObject.gameObject.SetActive(false);
        m_RockGenResObject.gameObject.SetActive(false);

        // The slot's resource code selects the object, using the tool 0, seed 1, rock 2, wood 3
        // mapping set in Start.
        switch (m_AvailableResources[m_switchCurResId]) {
            case 0:
                m_GenResObject = m_ToolGenResObject;
                break;
            case 1:
                m_GenResObject = m_SeedGenResObject;
                break;
            case 3:
                m_GenResObject = m_WoodGenResObject;
                break;
            case 2:
                m_GenResObject = m_RockGenResObject;
                break;
        }
        m_GenResObject.gameObject.SetActive(true);
    }

    override public void restartSpawn()
    {
        // Ignored while a spin end is pending; endSwitchSpin restarts spawning itself.
        if (IsInvoking("endSwitchSpin")) return;
        base.restartSpawn();
    }

    override protected void respawnResource()
    {
        // Switching first makes the respawned resource the currently chosen kind.
        switchGeneratedResource();
        base.respawnResource();
    }

    override public int[] getObjectCosts()
    {
        // Switching is free: all five costs are zero while in switching hour.
        if (m_SwitchingHour) return new int[] {0, 0, 0, 0, 0};
        return base.getObjectCosts();
    }

    override public int[] getObjectSpecialCosts()
    {
        if (m_SwitchingHour) return new int[] {0, 0, 0, 0, 0};
        return base.getObjectSpecialCosts();
    }

    override protected System.Collections.IEnumerator startGlowEvent()
    {
        // A running glow is removed and a short wait passes before restarting, so the tweens start
        // again from white.
        if (IsGlowEvent) {
            removeGlowEvent();
            yield return new WaitForSeconds(0.01f);
        }

        IsGlowEvent = true;
        iTween.ColorTo(gameObject, GLOW_PARAMS);
        iTween.ColorTo(m_SwitchWheelA.gameObject, GLOW_PARAMS);
        for (int i = 0; i < m_Icons.Length; i++) {
            iTween.ColorTo(m_Icons[i].gameObject, GLOW_PARAMS);
        }
        // The glow ends after four glow periods.
        this.Invoke("removeGlowEvent", 4 * GLOW_TIME);
    }

    override protected void removeGlowEvent()
    {
        base.removeGlowEvent();
        // On top of the base cleanup, stops the tweens on wheel A and the icons and resets their
        // colour to white.
        iTween.Stop(m_SwitchWheelA);
        m_SwitchWheelA.renderer.material.color = Color.white;
        for (int i = 0; i < m_Icons.Length; i++) {
            iTween.Stop(m_Icons[i]);
            m_Icons[i].renderer.material.color = Color.white;
        }
    }

    override public void BeforeDamageMe()
    {
        // Closes the choice menu only when it is currently open for this stand.
        ChoiceMenu choiceMenu = IngameMenu.Instance.ChoiceMenu;
        if (choiceMenu.Target == this) {
            choiceMenu.Hide();
        }
    }
}

/*
 * Runs a van that houses worker characters and gains levels. Start takes the level from the
 * current frame plus one and spawns one worker per level. Depending on the Explora, Thief and
 * CoinFrenzy modes, it then hides the van or keeps it, and marks the first neighbour field
 * reachable. In normal mode it also runs a repeating Invoke timer that adds one unit of whichever
 * configured resource is currently scarcest. Each finished action raises the level by one, which
 * spawns another worker, updates the appearance and may unlock trophies. Save and Load persist
 * only the level, and Load spawns workers until their count reaches it.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;

public class Van : Obstacle {
    public GameObject m_UpgradeIcon;
    public GameObject m_VanIndicator;

    int m_level;
    string m_originalBalanceID;
    /// <summary>
    /// Cap read from the current level's VanLev; below it the van counts as dead and shows its
    /// upgrade icon.
    /// </summary>
    int m_maxLevel;
    
    List<Worker> m_inhabitants;

    // The gameobject to instantiate upon worker looking for empty home or after cooldown.
    public UnityEngine.Object[] m_spawnPrefabs;
    public UnityEngine.Object m_spawnPrefabThief;

    HomeObject m_HomeObject;
    
    protected override void Awake() {
        base.Awake();
        // In CoinFrenzy only the object named Van1 keeps its indicator, and ThiefMode removes it
        // for every van; the field is nulled so that later null checks skip it.
        if((GameWorld.Instance.CoinFrenzy && gameObject.name != "Van1") || GameWorld.Instance.ThiefMode) {
            Destroy(m_VanIndicator);
            m_VanIndicator = null;
        }
    }
    
    protected override void Start () {
        base.Start();
        m_HomeObject = GetComponent<HomeObject>();
        m_HomeObject.ParentField = ParentField;
        m_inhabitants = new List<Worker>();
        // m_maxLevel and m_originalBalanceID must be set before setLevel, which reads them through
        // isDead and switchSubType.
        m_maxLevel = LevelManager.Instance.CurrentLevel.VanLev;
        m_originalBalanceID = m_LevelObject.BalanceID;

        // Passing init as true keeps setLevel from spawning, so the loop below creates all the
        // workers: frame 1 gives level 2 and two workers, none of them given a chained task.
        setLevel(m_FrameAssist.Frame + 1, true);
        
        for(int i = 0; i < m_level; ++i)
            SpawnCreature(true);
        
        // With Explora or Thief plus CoinFrenzy, only Van1 stays active and opens its neighbour,
        // while the other vans are deactivated without doing so. Without CoinFrenzy the van is
        // deactivated but still opens the neighbour. Normal mode opens it and starts resource
        // generation.
        if(GameWorld.Instance.ExploraMode || GameWorld.Instance.ThiefMode) {
            if(GameWorld.Instance.CoinFrenzy) {
                if(gameObject.name == "Van1") {
                    ParentField.getNeighbor(0).makeReachable(null);
                } else {
                    gameObject.SetActive(false);
                }
            } else {
                gameObject.SetActive(false);
                ParentField.getNeighbor(0).makeReachable(null);
            }
        } else {
            ParentField.getNeighbor(0).makeReachable(null);
            triggerResgen();
        }
        
        // Only the first inhabitant is used, so m_level must be at least 1 here. SpawnCreature
        // skips the worker resource in CoinFrenzy; the worker is added here only if its field is
        // already reachable, and otherwise it counts as a friend that its field must unlock.
        if(GameWorld.Instance.CoinFrenzy) {
            Worker worker = m_inhabitants[0];
            if(!worker.ParentField.IsReachable) {
                GameWorld.Instance.CoinFrenzyTotalFriends++;
                worker.ParentField.setCoinFrenzyWorkerNeedsUnlocking(worker);
            } else {
                ResourceManager.Instance.AddHumanResource(HumanResourceType.Worker, worker);
            }
        }
        
        if(m_VanIndicator != null) {
            m_VanIndicator.GetComponent<VanIndicator>().SetLevel(m_level);
        }
    }
    
    // Save the current level.
    public override void Save(StateContext ctx) {
        base.Save(ctx);
        ctx["level"] = m_level;
    }
    
    // Load the current level.
    public override void Load(StateContext ctx) {
        base.Load(ctx);
        
        // When the level changes and is positive, setLevel with init false spawns one worker, and
        // the loop tops up the rest. A saved level of 3 with one current worker gets one worker
        // from setLevel and one from the loop, three in all. A lower saved level removes no
        // workers.
        int level = Convert.ToInt32(ctx["level"]);
        if(level != m_level)
            setLevel(level, false);
            
        while(m_inhabitants.Count < level)
            SpawnCreature(false);
    }
    
    public override void Postload() {
        base.Postload();
        ParentField.getNeighbor(0).makeReachable(null);
    }
    
    void setLevel(int level, bool init) {
        m_level = level;
        if(level > 0) {
            // Below the cap the subtype becomes the original balance ID with level + 1 appended,
            // so level 2 selects the ID plus "3"; at the cap the subtype stays and the upgrade
            // icon is hidden.
            if(isDead()) {
                // Change appearance based on reinforcements level 0-N.
                switchSubType(m_originalBalanceID + (level+1).ToString(), false, false);
            }
            if(!init) {
                SpawnCreature();
            }
            Utils.SetVisible(m_UpgradeIcon, isDead());
        }

        // Set the actual, living frame (0-3).
        SetFrame(getLivingFrame());
        
        // Levels 2, 3 and 4 unlock trophy tiers 1, 2 and 3, both in the profile and through
        // SocialManager; other levels unlock nothing.
        switch(level) {
            case 2: 
                SaveManager.Instance.ProfileData.UnlockTrophy("trophyRealVan", 1);
                SocialManager.Instance.UnlockAchievement("trophyRealVan", 1);
                break;
            case 3: 
                SaveManager.Instance.ProfileData.UnlockTrophy("trophyRealVan", 2);
                SocialManager.Instance.UnlockAchievement("trophyRealVan", 2);
                break;
            case 4: 
                SaveManager.Instance.ProfileData.UnlockTrophy("trophyRealVan", 3);
                SocialManager.Instance.UnlockAchievement("trophyRealVan", 3);
                break;
        }
    }

    /// <summary>
    /// Overlay frames are indexed by the level itself, one step ahead of the living frame.
    /// </summary>
    protected override int getLivingOverlayFrame() {
        return m_level;
    }

    //NOTE: OVERRIDING MEMBER, NOT DEFAULT IMPLEMENTATION!
    protected override int getLivingFrame() {
        return m_level - 1;
    }
    
    public override bool isDead() {
        // setLevel uses this to choose the upgraded subtype and to show the upgrade icon.
        return (m_level < m_maxLevel); 
    }

    protected override void OnActionFinish () {
        base.OnActionFinish();
        // Each completed action adds exactly one level and, through setLevel with init false,
        // exactly one worker.
        setLevel(m_level + 1, false);
        if(m_VanIndicator != null) {
            m_VanIndicator.GetComponent<VanIndicator>().SetLevel(m_level);
        }
    }

    protected override void OnOutroDialogue() {
        stopResgen();
    }
    
    // Spawn a new occupant for the van.
    void SpawnCreature(bool init = false) {
        // Spawn the creature right next to the van (one of the neighbors).
        Field spawnField = null;
        // With a single neighbour, that neighbour is used; otherwise neighbour 0 is used unless it
        // has RestrictFor set, in which case neighbour 1 is used.
        if( ParentField.Neighbors.Length == 1 ){
            spawnField = ParentField.getNeighbor(0);
        } else if ( ParentField.getNeighbor(0).RestrictFor != null ) {
            spawnField = ParentField.getNeighbor(1);
        } else {
             spawnField = ParentField.getNeighbor(0);
        }

        string headName = String.Empty;
        string[] headArray = LevelManager.Instance.CurrentLevel.VanCharacters;
        // In CoinFrenzy the number in the object name picks the head, so Van3 uses
        // VanCharacters[2]; otherwise the nth worker spawned gets VanCharacters[n]. Past the end
        // of the array, the plain "worker" head is used.
        if(GameWorld.Instance.CoinFrenzy) {
            int levelForCoinFrenzy = Utils.ToInt(this.gameObject.name.Replace("Van", String.Empty), 0);
            if(levelForCoinFrenzy <= headArray.Length) {
                headName = "worker" + headArray[levelForCoinFrenzy - 1];
            } else {
                headName = "worker";
            }
        } else if(m_inhabitants.Count < headArray.Length) {
            headName = "worker" + headArray[m_inhabitants.Count];
        } else {
            headName = "worker";
        }

        // First throws if no prefab is named exactly headName, so m_spawnPrefabs needs a prefab
        // for every head name that can be produced.
        GameObject newBornCharacter = Instantiate(m_spawnPrefabs.First(x => x.name == headName), spawnField.transform.position, Quaternion.identity) as GameObject;
        Worker newWorker = newBornCharacter.GetComponent<Worker>();
        newWorker.setHome(m_HomeObject);
        newWorker.ParentField = spawnField;
        m_inhabitants.Add(newWorker);
        // In CoinFrenzy, Start decides whether the worker is registered.
        if(!GameWorld.Instance.CoinFrenzy) {
            ResourceManager.Instance.AddHumanResource(HumanResourceType.Worker, newWorker);
        }
        if(m_RegisteredWaterTank != null) {
            newWorker.RegisterWaterTank(m_RegisteredWaterTank);
        }
        newBornCharacter.name = "worker" + ResourceManager.Instance.GetHumanResourceCount(HumanResourceType.Worker).ToString();
        
        // Workers added after setup pick up the next chained task at once; those spawned by Start
        // do not.
        if(!init)
            ChainManager.Instance.startNextChainedTask(newWorker);
        
        // In Explora and Thief mode the worker leaves home at once and goes idle, and in Thief
        // mode it is also recorded with the van's field as its start. Only in other modes does the
        // home show its head.
        if(GameWorld.Instance.ExploraMode || GameWorld.Instance.ThiefMode) {
            if(GameWorld.Instance.ThiefMode) {
                GameWorld.Instance.ThiefModeWorker = newWorker;
                newWorker.ThiefModeStartingPosition = ParentField;
            }
            newWorker.IsAtHome = false;
            newWorker.setHome(null);
            newWorker.setIdle();
        } else
            m_HomeObject.AddHead(newWorker, headName);
    }
    
    // generate resources
    private bool[] m_bResGenResources;
    private int m_nResGenTime;
    private void triggerResgen() {
        if(m_DynamicFields == null)
            return;
        if(!m_DynamicFields.HasField("resgentime") || !m_DynamicFields.HasField("resgentypes"))
            return;
        
        // The four flags are indexed by ResourceType cast to int.
        m_bResGenResources = new bool[4];
        // resgentime is read as whole seconds and passed to Invoke.
        m_nResGenTime = Convert.ToInt16( m_DynamicFields.GetValue("resgentime") );
        // Types are space-separated and not case-sensitive: "Wood Rock" flags Wood and Stone, and
        // unknown words are ignored.
        string[] resTypes = m_DynamicFields.GetValue("resgentypes").ToLower().Split(' ');
        foreach(var resType in resTypes)
        {
            if(resType == "tool")
                m_bResGenResources[ (int)ResourceType.Tool ] = true;
            else if(resType == "seed")
                m_bResGenResources[ (int)ResourceType.Seed ] = true;
            else if(resType == "wood")
                m_bResGenResources[ (int)ResourceType.Wood ] = true;
            else if(resType == "rock")
                m_bResGenResources[ (int)ResourceType.Stone ] = true;
        }
        
        beginResGenSpawn();
    }
    
    void beginResGenSpawn() {
        // Invoke fires only once, so each run of spawnResGen schedules the next.
        Invoke("spawnResGen", m_nResGenTime);
    }
    
    void spawnResGen() {
        // Before the level starts, or while a tutorial is shown, the tick is skipped but the timer
        // keeps going.
        if(!GameWorld.Instance.IsLevelStarted  || Tutorial.Instance.Shown) {
            // repeat timer
            beginResGenSpawn();
            return;
        }
        
        // Picks the flagged resource with the lowest current count; the strict < keeps the lower
        // index on ties. If no type is flagged, index 0 is used.
        int bestResource = 0;
        int bestCount = -1;
        for(int i = 0; i < 4; i++) {
            if(m_bResGenResources[i]) {
                int count = Singleton<ResourceManager>.Instance.GetResource((ResourceType)i);
                if(bestCount == -1 || count < bestCount) {
                    bestResource = i;
                    bestCount = count;
                }
            }
        }
        
        // choose lowest resource amount and add it
        int[] resources = new int[5];
        // One unit of the chosen type and zero of the rest, passed with this van as the source
        // object.
        resources[bestResource] = 1;
        Singleton<ResourceManager>.Instance.AddResources(resources, gameObject);
        
        // repeat timer
        beginResGenSpawn();
    }
    
    protected void stopResgen() {
        // Cancels any pending tick; called on outro dialogue and on level finish, so no resource
        // arrives after them.
        if(IsInvoking("spawnResGen")) {
            CancelInvoke("spawnResGen");
        }
    }
    
    protected override void OnDestroy() {
        RemoveObjectFromCollisionSet(this);
        m_inhabitants.Clear();
        base.OnDestroy();
    }
    protected override void OnLevelFinished() {
        base.OnLevelFinished();
        stopResgen();
        // On a happy ending, only the first inhabitant found at home leaves and is set happy.
        if(LevelManager.Instance.CurrentLevel.HappyEnd && m_inhabitants.Count > 0) {
            foreach(Worker worker in m_inhabitants) {
                if(worker.IsAtHome) {
                    worker.IsAtHome = false;
                    worker.setHappy();
                    break; // so only one happy creature is spawned
                }
            }
        }
    }
    
    /// <summary>
    /// Same steps as setLevel, but without the trophy unlocks.
    /// </summary>
    public void setExactLevel(int level, bool init) {
        m_level = level;
        if(level > 0) {
            if(isDead()) {
                // Change appearance based on reinforcements level 0-N.
                switchSubType(m_originalBalanceID + (level+1).ToString(), false, false);
            }
            
            if(!init) {
                SpawnCreature();
            }
            
            Utils.SetVisible(m_UpgradeIcon, isDead());
        }

        // Set the actual, living frame (0-3).
        SetFrame(getLivingFrame());
    }
    
    public void OnFinishButtonAppeared() {
        // Not started in CoinFrenzy, where only Van1 keeps an indicator.
        if(m_VanIndicator != null && !GameWorld.Instance.CoinFrenzy) {
            m_VanIndicator.GetComponent<VanIndicator>().StartIndicator();
        }
    }
    
    // Notification from LiquidSystem that this complex
    // is to register to a given water tank.
    public override void RegisterWaterTank(WaterTank tank) {
        base.RegisterWaterTank(tank);
        // Workers already present are registered here; SpawnCreature registers later ones when
        // m_RegisteredWaterTank is set.
        foreach(Worker worker in m_inhabitants) {
            worker.RegisterWaterTank(tank);
        }
    }
}

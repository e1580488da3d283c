/*
 * Spawns crows from a fixed pool on a random timer, configured from DynamicFields on the same
 * object. Start parses the settings, pre-creates spawnlimit hidden crows and activates the
 * spawner. Each SpawnCrow run may reveal one pooled crow by chance and then reschedules itself
 * through Invoke. CrowKilled hides a crow and returns it to the pool, so at most spawnlimit crows
 * are out at once. Only the active flag is saved, and Load restarts the timer when it was set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CrowSpawner : StateBehaviour
{
    public GameObject m_SpawnCrowPrefab = null;
    public GameObject m_SpawnCrowMiniPrefab = null;

    private bool m_SpawnerActive;

    /// <summary>
    /// Percentage compared in SpawnCrow against a random roll from 0 to 98.
    /// </summary>
    private int m_SpawnChance;
    private int m_SpawnLimit;

    private float m_SpawnTimeMin;
    private float m_SpawnTimeMax;
    
    private List<Crow> m_Crows;
    private int m_CrowsSpawned;
    private Field ParentField;
    
    private bool m_CrowMini = false;
    private bool m_CrowNoSteal = false;
    private bool[] m_CrowEscapeSections = new bool[4];
    /// <summary>
    /// -1 means no position tolerance was configured, and crows then appear at the spawner
    /// position.
    /// </summary>
    private int m_CrowPosToleranceX = -1;
    private int m_CrowPosToleranceY = -1;
    
    protected void Start()
    {
        // The spawner object itself stays hidden; only its crows are shown.
        Utils.SetVisible(gameObject, false);
        
        m_Crows = new List<Crow>();
        m_SpawnerActive = false;
        
        DynamicFields dynField =  GetComponent<DynamicFields>();
        if (dynField != null) {
            if (dynField.HasField("spawnchance")) {
                m_SpawnChance = Utils.ToInt(dynField.GetValue("spawnchance"), 0);
            } else {
                Debug.LogError("Crow spawner error: no spawnChance value set");
            }
            
            if (dynField.HasField("spawnlimit")) {
                m_SpawnLimit = Utils.ToInt(dynField.GetValue("spawnlimit"), 0);
            } else {
                Debug.LogError("Crow spawner error: no spawnLimit value set");
            }
            
            if (dynField.HasField("spawntime")) {
                Vector2 spawnTimes = Utils.ToVector2(dynField.GetValue("spawntime"));
                m_SpawnTimeMin = spawnTimes.x;
                m_SpawnTimeMax = spawnTimes.y;
            } else {
                Debug.LogError("Crow spawner error: no spawnTime values set");
            }
            
            if (dynField.HasField("crowmini")) {
                m_CrowMini = dynField.GetValue("crowmini") == "true";
            }
            
            if (dynField.HasField("crownosteal")) {
                m_CrowNoSteal = dynField.GetValue("crownosteal") == "true";
            }
            
            if (dynField.HasField("crowpostolerance")) {
                string[] crowPosTolerance = dynField.GetValue("crowpostolerance").Split(' ');
                // Values are full widths halved into a plus-or-minus range with integer division:
                // "10 6" gives 5 and 3, and "5" gives 2.
                m_CrowPosToleranceX = Convert.ToInt16(crowPosTolerance[0]) / 2;
                m_CrowPosToleranceY = Convert.ToInt16(crowPosTolerance[1]) / 2;
            }
            
            if (dynField.HasField("crowescapesections")) {
                string[] crowEscapeSectionsStr = dynField.GetValue("crowescapesections").Split(' ');
                foreach (string sectionStr in crowEscapeSectionsStr) {
                    // Sections are numbered 1 to 4 and stored at the number minus one: "1 3" sets
                    // entries 0 and 2.
                    m_CrowEscapeSections[(Convert.ToInt16(sectionStr) - 1)] = true;
                }
            }
        }
        
        m_CrowsSpawned = 0;
        // preinstantiate m_SpawnLimit crows, kept invisible until they are spawned
        for (int crow = 0; crow < m_SpawnLimit; ++crow) {
            m_Crows.Add(SpawnCreature()); 
        }
        ActivateSpawner();
    }
    
    public override string UniqueID
    {
        // Built from name and position, so each placed spawner gets its own save key.
        get { return string.Format("{0}_{1}_{2}", this.name, transform.position.x, transform.position.y); }
    }
    
    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["spawnerActive"] = m_SpawnerActive;
    }
    
    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        if (Convert.ToBoolean(ctx["spawnerActive"])) {
            ActivateSpawner();
        }
    }

    private Crow SpawnCreature()
    {
        GameObject obj = null;
        if (m_CrowMini) {
            obj = Instantiate(m_SpawnCrowMiniPrefab, transform.position, Quaternion.identity) as GameObject;
        } else {
            obj = Instantiate(m_SpawnCrowPrefab, transform.position, Quaternion.identity) as GameObject;
        }
        Crow inhabitant = obj.GetComponent<Crow>();
        inhabitant.CrowMini = m_CrowMini;
        inhabitant.CrowNoSteal = m_CrowNoSteal;
        // Arrays are references, so every crow shares this one array of escape sections.
        inhabitant.CrowEscapeSections = m_CrowEscapeSections;
        inhabitant.setHome(GetComponent<HomeObject>());
        inhabitant.SetSpawner(this);
        inhabitant.SwitchToAttackMode();
        // Pooled crows start dead, hidden and fully transparent, and SpawnCrow fades them to
        // opaque when it releases them.
        inhabitant.IsAlive = false;
        Utils.SetVisible(inhabitant.gameObject, false);
        iTween.FadeTo(inhabitant.gameObject, 0.0f, 0.0f);
        
        return inhabitant;
    }

    public void dectivateSpawner()
    {   
        // The guards make activation idempotent, and the pending spawn is cancelled, so only one
        // Invoke chain exists.
        if(!m_SpawnerActive) 
        {
            return;
        }

        m_SpawnerActive = false;
        CancelInvoke("SpawnCrow");
    }

    public void ActivateSpawner()
    {
        if(m_SpawnerActive) {
            return;
        }

        m_SpawnerActive = true;
        
        BeginCrowSpawnEvent();
    }
    
    private void BeginCrowSpawnEvent()
    {
    	var nextCrow = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
        // Invoke finds the method by name, so renaming SpawnCrow breaks both this call and the
        // CancelInvoke in dectivateSpawner.
        Invoke("SpawnCrow", nextCrow);
    }

    private void SpawnCrow()
    {
        if(!m_SpawnerActive) {
            return;
        }
        
        if (!m_CrowMini && !GameWorld.Instance.IsLevelStarted) {
            // wait until level has started so crows don't interrupt with level intro
            BeginCrowSpawnEvent();
            return;
        }

        if(m_CrowsSpawned < m_SpawnLimit) {
            // The integer Range excludes its maximum, so r runs from 0 to 98. A chance of 30
            // spawns on rolls 0 to 29, which is 30 in 99, and any chance of 99 or more always
            // spawns.
            float r = UnityEngine.Random.Range(0, 99);
            if(m_SpawnChance > r) {
                // Takes from the end of the list so the removal needs no shifting.
                Crow crow = m_Crows[m_Crows.Count - 1];
                m_Crows.RemoveAt(m_Crows.Count - 1);
                
                if (m_CrowPosToleranceX != -1) {
                    Vector3 crowSpawnPos = transform.position;
                    // The float Range gives a continuous position within plus or minus the
                    // tolerance around the spawner.
                    crowSpawnPos.x = UnityEngine.Random.Range(crowSpawnPos.x - m_CrowPosToleranceX, crowSpawnPos.x + m_CrowPosToleranceX);
                    crowSpawnPos.y = UnityEngine.Random.Range(crowSpawnPos.y - m_CrowPosToleranceY, crowSpawnPos.y + m_CrowPosToleranceY);
                    crow.transform.position = crowSpawnPos;
                }
                
                Utils.SetVisible(crow.gameObject, true);
                iTween.FadeTo(crow.gameObject, 1.0f, 0.5f);
                m_CrowsSpawned += 1;
                crow.ResetAttackCrow();
            }
        }
        
        // Reached after a failed roll or a full count too, so exactly one call stays pending while
        // the spawner is active.
        BeginCrowSpawnEvent();
    }
        
    public void CrowKilled(Crow crow)
    {
        // Frees a slot under m_SpawnLimit and returns the crow to the pool hidden and transparent
        // for reuse.
        m_CrowsSpawned -= 1;
        Utils.SetVisible(crow.gameObject, false);
        iTween.FadeTo(crow.gameObject, 0.0f, 0.0f);
        m_Crows.Add(crow);
    }
    
    protected void OnDestroy()
    {
        if (m_Crows != null) {
            foreach (Crow crow in m_Crows) {
                // Destroys each crow currently held in the pool.
                Destroy(crow.gameObject);
            }
        }
    }
}

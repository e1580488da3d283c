/*
 * Pools a fixed number of hidden raft instances and releases them one at a time on random timers
 * once the level starts. Awake reads its settings from DynamicFields, prebuilds m_SpawnLimit rafts
 * and binds to LevelStarted. SpawnRaft then takes the last pooled raft, shows it, loads it with a
 * resource or a coin, sends it toward its goals and reschedules itself while below the limit. Goal
 * markers register route data through AddGoal, and GetGoal, GetGate and GetWaitTime expose it by
 * zero-based index. RaftKilled puts a raft back in the pool and restarts the timer if it had
 * stopped.
 */
using UnityEngine;
using System.Collections.Generic; //Collections!

public class RaftSpawner : StateBehaviour
{
    //Prefab!
    public GameObject m_SpawnPrefab;
	/// <summary>
	/// Passed whole to GenerateNewResource, and searched for "Coin" to decide coin mode.
	/// </summary>
	private string m_ResourceTypes;
    /// <summary>
    /// Percentage compared with an integer roll from 0 to 98, so a value of 50 spawns on 50 of 99
    /// rolls.
    /// </summary>
    private int m_SpawnChance;
    /// <summary>
    /// Both the pool size built in Awake and the most rafts that may be out at once.
    /// </summary>
    private int m_SpawnLimit;
    private float m_SpawnTimeMin;
    private float m_SpawnTimeMax;
	
	private bool m_HasCoin;
	private Vector3 m_CoinProbabs;
	
	/// <summary>
	/// Pool of hidden rafts, used as a stack: SpawnRaft takes the last one and RaftKilled appends
	/// returning ones. Pool size plus m_RaftsSpawned stays equal to the limit while every kill
	/// matches a spawn.
	/// </summary>
	private List<Raft> m_Rafts;
	/// <summary>
	/// These three lists run in parallel, indexed from zero; unset slots hold null or a zero
	/// vector.
	/// </summary>
	private List<Field> m_RaftGoals;
	private List<Obstacle> m_RaftGates;
	private List<Vector2> m_RaftWaitTimes;
	/// <summary>
	/// Minimum and maximum raft speed; a zero vector leaves each raft's own speed unchanged.
	/// </summary>
	private Vector2 m_RaftSpeed;
    private int m_RaftsSpawned;
    /// <summary>
    /// Taken from the first pooled raft and given back to every raft that returns to the pool.
    /// </summary>
    private Field ParentField;

    //Set things up!
    protected void Awake()
    {
        Utils.SetVisible(gameObject, false);
		
        m_Rafts = new List<Raft>();
		m_RaftGoals = new List<Field>();
		m_RaftGates = new List<Obstacle>();
		m_RaftWaitTimes = new List<Vector2>();
		
        DynamicFields params_ = GetComponent<DynamicFields>();
        if (params_ != null)
        {
            // Set spawn chance
            if (params_.HasField("spawnchance"))
            {
                m_SpawnChance = Utils.ToInt(params_.GetValue("spawnchance"));
            }
            else
            {
                Debug.LogError("Raft spawner error: no spawnChance value set");
            }
            
            // Set spawn limit
            if (params_.HasField("spawnlimit"))
            {
                m_SpawnLimit = Utils.ToInt(params_.GetValue("spawnlimit"));
            }
            else
            {
                Debug.LogError("Raft spawner error: no spawnLimit value set");
            }
            
            // Set spawn rate
            if (params_.HasField("spawntime"))
            {
                // The x component becomes the shortest delay and y the longest, in seconds.
                Vector2 spawnTime = Utils.ToVector2(params_.GetValue("spawntime"));
                m_SpawnTimeMin = spawnTime.x;
                m_SpawnTimeMax = spawnTime.y;
            }
            else
            {
                Debug.LogError("Raft spawner error: no spawnTime values set");
            }
			
			if (params_.HasField("restypes"))
            {
                m_ResourceTypes = params_.GetValue("restypes").ToString();
            }
            else
            {
                Debug.LogError("Raft spawner error: no spawnTime values set");
            }
			
			if (params_.HasField("raftspeed")) {
				m_RaftSpeed = Utils.ToVector2(params_.GetValue("raftspeed"));
			}
			

        }
        
        m_RaftsSpawned = 0;
		// Coin mode needs both the world-wide frenzy flag and "Coin" in the resource types;
		// coinprobabs is then read as a Vector3, and every raft gets coins instead of resources.
		if(GameWorld.Instance.CoinFrenzy && m_ResourceTypes.Contains("Coin")) {
			m_CoinProbabs = Utils.ToVector3(params_.GetValue("coinprobabs"));
			m_HasCoin = true;
		} else 
			m_HasCoin = false;
		
        // Spawn rafts
        for (int i = 0; i < m_SpawnLimit; ++i)
        {
            // With a limit of 3 the pool holds three hidden rafts before the level starts.
            m_Rafts.Add(SpawnCreature());
        }

        // Needs a spawn limit of at least one, because it reads the first pooled raft.
        ParentField = m_Rafts[0].ParentField;
		
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelStarted, this, (object param) => {
            OnLevelStarted();
        });
		
		
    }
	
	protected void OnLevelStarted() {
		BeginRaftSpawnEvent();
	}
	
    private Raft SpawnCreature()
    {
        GameObject creatureInstance = Instantiate(m_SpawnPrefab, transform.position, Quaternion.identity) as GameObject;
        Raft raft = creatureInstance.GetComponent<Raft>();
		// Coin mode is fixed on each raft when it is created and is not updated later.
		raft.HasCoin = m_HasCoin;
		
        raft.setHome(GetComponent<HomeObject>());
		
        Utils.SetVisible(raft.gameObject, false);
        raft.HideAllResources();
        return raft;
    }
	
	/// <summary>
	/// Ids arrive starting at 1 and are shifted to zero-based. The lists are padded so the slot
	/// exists. For example, AddGoal(3, ...) on empty lists adds two null goals, two null gates and
	/// two zero wait times, then fills index 2.
	/// </summary>
	public void AddGoal(int id, Obstacle gate, Vector2 waitTime, Field field) {
		id--;
		if(m_RaftGoals == null) {
			m_RaftGoals = new List<Field>();
		}
		if(m_RaftGates == null) {
			m_RaftGates = new List<Obstacle>();
		}
		if(m_RaftWaitTimes == null) {
			m_RaftWaitTimes = new List<Vector2>();
		}
		while(m_RaftGoals.Count-1 < id) {
			m_RaftGoals.Add (null);
		}
		while(m_RaftGates.Count-1 < id) {
			m_RaftGates.Add (null);
		}
		while(m_RaftWaitTimes.Count-1 < id) {
			m_RaftWaitTimes.Add(new Vector2(0,0));
		}
		m_RaftGoals[id] = field;
		m_RaftGates[id] = gate;
		m_RaftWaitTimes[id] = waitTime;
	}
	
	/// <summary>
	/// Returns null for any id past the end of the list; GetGate and GetWaitTime give null and a
	/// zero vector in the same case.
	/// </summary>
	public Field GetGoal(int id) {
		Field field = null;
		if(id < m_RaftGoals.Count) {
			 field = m_RaftGoals[id];			
		}
		return field;
	}
	
	public Obstacle GetGate(int id) {
		Obstacle gate = null;
		if(id < m_RaftGates.Count) {
			gate = m_RaftGates[id];			
		} 
		return gate;
	}
	
	public Vector2 GetWaitTime(int id) {
		Vector2 wTime = new Vector2(0,0);
		if(id < m_RaftWaitTimes.Count) {
			wTime = m_RaftWaitTimes[id];		
		}
		return wTime;
	}

    private void BeginRaftSpawnEvent()
    {
        float randomDelay = UnityEngine.Random.Range(m_SpawnTimeMin, m_SpawnTimeMax);
        // Scheduled by method name; RaftKilled checks IsInvoking with the same name to avoid
        // starting a second timer.
        Invoke("SpawnRaft", randomDelay);
    }

    private void SpawnRaft()
    {
        if (m_RaftsSpawned < m_SpawnLimit)
        {
            //Randomize
            float randomChance = UnityEngine.Random.Range(0, 99);

            if (m_SpawnChance > randomChance)
            {
                // The pool cannot be empty here while each kill matches a spawn, because the check
                // above keeps spawned rafts below the pool's starting size.
                Raft raft = m_Rafts[m_Rafts.Count - 1];
                m_Rafts.RemoveAt(m_Rafts.Count - 1);

                //Move!
                raft.transform.position = transform.position;
                Utils.SetVisible(raft.gameObject, true);

                //Goto!
                raft.SetParentSpawner(this);
				
				if(m_RaftSpeed != Vector2.zero) {
					// The integer overload excludes the maximum, so a raftspeed of (2,5) gives
					// speeds 2, 3 or 4.
					raft.SetSpeed(UnityEngine.Random.Range((int)m_RaftSpeed.x, (int)m_RaftSpeed.y));
				}

                m_RaftsSpawned++;
				
				if(!m_HasCoin) {
					raft.GenerateNewResource(m_ResourceTypes);
				} else {
					raft.GenerateNewCoin(m_CoinProbabs);
				}
				
                // Sent on its way only after position, speed, visibility and cargo are set.
                raft.MoveToNextGoal();
            }
        }

        // The timer is rescheduled after a failed roll too; it stops only once the limit is
        // reached, and RaftKilled restarts it.
        if (m_RaftsSpawned < m_SpawnLimit)
        {
            BeginRaftSpawnEvent();
        }
    }

    public void RaftKilled(Raft raft)
    {
        m_RaftsSpawned--;
		
		// The raft's resource is made alive again before the raft goes back into the pool.
		raft.GeneratedResource().makeAlive();
		raft.ParentField = ParentField;
		m_Rafts.Add(raft);

       // A new timer starts only if none is pending and there is room for another raft.
       if (!IsInvoking("SpawnRaft") && m_RaftsSpawned < m_SpawnLimit)
        {
            BeginRaftSpawnEvent();
        }
    }

    //Destruction!
    public void OnDestroy()
    {
		if(Singleton<EventManager>.Instance)
        	Singleton<EventManager>.Instance.Unbind(this);

        CancelInvoke();

        // Only rafts still in the pool are destroyed here; rafts that are out are not in this
        // list.
        if (m_Rafts != null)
        {
            foreach (Raft raft in m_Rafts)
            {
                if (raft != null)
                {
                    Destroy(raft.gameObject);
                }
            }
        }
		
		if(m_RaftGoals != null) {
			foreach(Field goal in m_RaftGoals) {
				if(goal != null) {
					Destroy(goal.gameObject);
				}
			}			
		}
		
		if(m_RaftGates != null) {
			foreach(Obstacle gate in m_RaftGates) {
				if(gate != null) {
					Destroy(gate.gameObject);
				}
			}			
		}
    }
}

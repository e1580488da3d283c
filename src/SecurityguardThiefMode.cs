/*
 * Guard that walks a loop of waypoints registered by goal markers and chases off the thief-mode
 * worker when it comes close. Start begins the patrol at waypoint 0. Each arrival moves the index
 * forward, wrapping around, and either waits a random time or goes straight on. Every step checks
 * the distance to GameWorld's ThiefModeWorker; a catch plays an animation, makes that worker
 * escape and resumes the patrol two seconds later. LevelFinished cancels every timer and leaves
 * the guard idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecurityguardThiefMode : CreatureBase {

	private string m_CurrentAction;

	protected Field m_PrevRandomField;	
	
	private bool m_ActingRandomly;
	
	// Patroling
	private int m_CurrentPathId;
    private bool m_IsPatroling;
	/// <summary>
	/// These three lists run in parallel and are indexed from zero after AddGoal shifts its id.
	/// </summary>
	private List<Field> m_SecGGoals;
	private List<int> m_SecGWaitTimesMin;
	private List<int> m_SecGWaitTimesMax;

	// Balance
	static private float SECURITY_MIN_IDLE = 2.0f;
	static private float SECURITY_MAX_IDLE = 10.0f;
	static private float SECURITY_CATCH_IDLE = 2.0f;
	/// <summary>
	/// Distance, in world units, at which the guard catches the thief-mode worker.
	/// </summary>
	static private float SECURITY_CATCH_TOLERATION = 45.0f;

    protected override void Awake()
    {
        base.Awake();
		m_IsPatroling = false;
		m_CurrentAction = null;
		ChangeVisibility(true);
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (param) => { OnLevelFinished();	});
		if(ParentField == null) {
			ParentField = Field.FindNearest(this);
		}
		Singleton<EventManager>.Instance.Bind(GameEvent.LevelFinished, this, (param) => OnLevelFinished());
		Singleton<EventManager>.Instance.Bind(GameEvent.OutroDialogue, this, (param) => OnOutroDialogue());
    }
	
	void Start() {
		// Needs at least one waypoint registered before Start, since the first goal is read right
		// away.
		m_CurrentPathId = 0;
		BeginPatroling();
	}
	
	private void BeginPatroling() {
		m_IsPatroling = true;
		MoveToTheNextGoal();
	}
	
	/// <summary>
	/// Converts ids that start at 1 and pads the lists just like the raft spawner's AddGoal:
	/// AddGoal(2, ...) on empty lists fills index 0 with null and zeros.
	/// </summary>
	public void AddGoal(int id, int waitTimeMin, int waitTimeMax, Field goalField) {
		id--;
		if(m_SecGGoals == null) {
			m_SecGGoals = new List<Field>();
		}
		if(m_SecGWaitTimesMin == null) {
			m_SecGWaitTimesMin = new List<int>();
		}
		if(m_SecGWaitTimesMax == null) {
			m_SecGWaitTimesMax = new List<int>();
		}
		while(m_SecGGoals.Count-1 < id) {
			m_SecGGoals.Add(null);
		}
		while(m_SecGWaitTimesMin.Count-1 < id) {
			m_SecGWaitTimesMin.Add(0);
		}
		while(m_SecGWaitTimesMax.Count-1 < id) {
			m_SecGWaitTimesMax.Add(0);
		}
		m_SecGGoals[id] = goalField;
		m_SecGWaitTimesMin[id] = waitTimeMin;
		m_SecGWaitTimesMax[id] = waitTimeMax;
	}

	private void MoveToTheNextGoal() {
		// Clears a pending call, so a direct call and a timed call cannot both fire.
		if(IsInvoking("MoveToTheNextGoal")) {
			CancelInvoke("MoveToTheNextGoal");
		}
		Goto(m_SecGGoals[m_CurrentPathId]);
	}

	protected override void Step()
	{
		// The catch check runs before base movement on each step.
		CheckCatchToleration();
        base.Step();
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);

		if(m_ActingRandomly) {
			RandomMove();
		} else if (m_IsPatroling) {
			// Wait times belong to the waypoint just reached, so they are read before the index
			// moves on.
			int wTimeMin = m_SecGWaitTimesMin[m_CurrentPathId];
			int wTimeMax = m_SecGWaitTimesMax[m_CurrentPathId];

			m_CurrentPathId++;
			// With three waypoints the order runs 0, 1, 2, 0 and so on.
			if(m_CurrentPathId >= m_SecGGoals.Count) {
				m_CurrentPathId = 0;
			}

			// A pause happens only when both wait times are nonzero. The integer roll excludes the
			// maximum, so (2,6) waits 2 to 5 seconds.
			if(wTimeMin != 0 && wTimeMax != 0) {
				int wTime = UnityEngine.Random.Range(wTimeMin, wTimeMax);
				setIdle();
			  	Invoke("MoveToTheNextGoal", wTime);
			} else {
			  	MoveToTheNextGoal();
			}			
		}
	}

	public void CheckCatchToleration() {
		if(!GameWorld.Instance.ThiefModeWorker.Busy && !GameWorld.Instance.ThiefModeWorker.ThiefModeEscaping && Vector3.Distance(transform.position, GameWorld.Instance.ThiefModeWorker.transform.position) < SECURITY_CATCH_TOLERATION) {
			PerformAIAction("chaseaway");
		}
	}
	
	private void PerformAIAction(string action) {
		m_CurrentAction = action;
		if(action == "chaseaway") {
			m_path.Clear();
			m_data = null;

			m_IsPatroling = false;
			m_ActingRandomly = false;

			if(IsInvoking("MoveToTheNextGoal")) {
				CancelInvoke("MoveToTheNextGoal");
			}
			if(IsInvoking("BeginPatroling")) {
				CancelInvoke("BeginPatroling");
			}

			LookAt(GameWorld.Instance.ThiefModeWorker.ParentField);
			setAnimation("Catch");

			GameWorld.Instance.ThiefModeWorker.ThiefModeEscape();
			// Patrolling resumes toward the waypoint whose index was current when the catch
			// happened.
			Invoke("BeginPatroling", SECURITY_CATCH_IDLE);
		}

		else if(action == "idle") {
			setIdle();		
			// Idles for 2 to 10 seconds, then EndIdleAction starts random movement.
			float rand = UnityEngine.Random.Range(SECURITY_MIN_IDLE, SECURITY_MAX_IDLE);
			Invoke("EndIdleAction", rand);
		} 
	}
	
	private void EndIdleAction() {
		SwitchToRandomMove();
	}

	private void SwitchToRandomMove()
	{
		m_CurrentAction = null;
		m_ActingRandomly = true;
		RandomMove(true);
	}
	
    protected override void OnLevelFinished() {
		if(IsInvoking("EndIdleAction")) {
			CancelInvoke("EndIdleAction");
		}
		CancelInvoke("MoveToTheNextGoal");
		CancelInvoke("BeginPatroling");
		m_IsPatroling = false;
		m_ActingRandomly = false;
		m_path.Clear();
		m_data = null;
		setIdle();
    }
	
    public void RandomMove(bool dontRandomize = false)
    {
		// Does nothing unless the guard is in random mode and has a field.
		if(!m_ActingRandomly) {
			return;
		}

		if(m_ParentField == null) {
			return;
		}

		setAnimation("Run");
		
        // A roll below the balance data's action chance runs its configured random behavior
        // instead of moving; dontRandomize skips this roll.
        if (!dontRandomize && UnityEngine.Random.value < m_CreatureData.Balance.ActionChance)
        {
            // Perform random action
            string randomAction = m_CreatureData.Balance.RandomBehavior;
            if (!string.IsNullOrEmpty(randomAction))
            {
                PerformAIAction(randomAction);
                return;
            }
        }
        
        // Avoids the previous field when picking a neighbor, and goes back to it only if no other
        // neighbor exists.
        Field target = m_ParentField.getRandomNeighbor(m_PrevRandomField, this);
        if (target == null)
        {
            target = m_PrevRandomField;
        }
		m_PrevRandomField = m_ParentField;
        Goto_simple(target);
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
		m_SecGGoals.Clear();
		m_SecGWaitTimesMin.Clear();
		m_SecGWaitTimesMax.Clear();
    }

	
}

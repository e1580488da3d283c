/*
 * Obstacle creature that wanders near its starting field, dazes passing creatures, and is removed
 * through fake actions. After each step it broadcasts ScorpionNotifiesActor. In the other
 * direction it handles ActorNotifiesScorpion, filters the creature, and calls PreAttack, which
 * either attacks at once inside the attack radius or schedules AttackEvent for the victim's
 * estimated arrival time. AttackEvent checks the distance again, then plays the attack and starts
 * the victim's Daze coroutine; AttackAnimEvent returns to wandering after SCORPION_ATTACK_TIME.
 * The fake action callbacks cancel pending attacks, idle the scorpion and schedule killYourself,
 * which updates the trophy counters.
 */
using UnityEngine;

public class Scorpion : ObstacleCreature
{
    private bool m_IsAlive;

    private bool m_GettingKilled;
    private bool m_Attacking;
	/// <summary>
	/// Current target, set in PreAttack and cleared in PostAttack.
	/// </summary>
	private CreatureBase m_victim;
	/// <summary>
	/// True when the victim was already inside the attack radius, so AttackEvent skips its distance
	/// check.
	/// </summary>
	private bool m_instatnt;
	/// <summary>
	/// Delay of the pending scheduled attack; zero means none is pending. SwitchToRandomMove resets
	/// it.
	/// </summary>
	private float m_victimAttackTime;

    /// <summary>
    /// Largest distance from the starting field that IsTargetInRange accepts.
    /// </summary>
    public int SCORPION_MAX_DISTANCE = 75; 
    public int SCORPION_ATTACK_RADIUS = 30;
    /// <summary>
    /// Seconds of attack animation before the scorpion wanders again.
    /// </summary>
    public float SCORPION_ATTACK_TIME = 1.0f;
    public float SCORPION_DAZE_COOLDOWN = 5.0f;
    public float SCORPION_DAZE_DURATION = 2.5f;

	/// <summary>
	/// Fixed in Awake, so both the range check and UniqueID stay anchored where the scorpion began,
	/// however far it moves.
	/// </summary>
	private Field m_StartingField;

    public bool IsAlive
    {
        get { return m_IsAlive; }
        set { m_IsAlive = value; }
    }

    public bool GettingKilled
    {
        get { return m_GettingKilled; }
        set { m_GettingKilled = value; }
    }

    public bool IsAttacking
    {
        get { return m_Attacking; }
        set { m_Attacking = value; }
    }
	
	public ObstacleCreatureFake FakeObstacle
	{
		get { return m_FakeObstacle; }
		set { m_FakeObstacle = value; }
	}

    protected override void Awake()
    {
        base.Awake();
		m_IsAlive = true;
		m_FakeObstacle.FakeDead = true;
		
        m_FakeObstacle.clearFieldLock();
		m_ParentField = Field.FindNearest(this);
		m_StartingField = m_ParentField;
		
        IsAtHome = false;
        ChangeVisibility(true);
        m_AttackMode = false;
        m_ActingRandomly = true;
		
		_sfx.SFX = "g_scorpion";
		_sfx.Interval = new Vector2(15.0f,30.0f);
		
		setAnimation("General", "Idle", 1.0f, UnityEngine.Random.value);
		
		Singleton<EventManager>.Instance.Bind(GameEvent.ActorNotifiesScorpion, this, (o) => OnActorNotifiesScorpion(o as CreatureBase));
    }
	
	void Start() {
		SwitchToRandomMove();
	}

    public override string UniqueID
    {
        get
        {
            // Scorpions owned by a home report no id; others build one from name and starting
            // field, such as "Scorpion_120_40_creature".
            if (m_Home != null)
            {
                return null;
            }

            return string.Format("{0}_{1}_{2}_creature",
                name,
                m_StartingField.transform.position.x,
                m_StartingField.transform.position.y);
        }
    }

    protected override void Step()
    {
        base.Step();
		Singleton<EventManager>.Instance.Trigger(GameEvent.ScorpionNotifiesActor, this);
    }

    public override void StateContextNotFound()
    {
        if (m_Home != null)
        {
            return;
        }

        // Already killed (and counted) before the save; it only goes.
        m_IsAlive = false;
        // Calls the base version directly, skipping this class's override and its trophy update.
        base.killYourself();
    }

    protected override void UpdateSpeed()
    {
        m_Speed = m_CreatureData.Balance.Speed;
    }

    public override void PerformAIAction(string action)
    {
        if (action == "attack")
        {
            // Attack mode blocks new attacks in both OnActorNotifiesScorpion and AttackEvent until
            // SwitchToRandomMove clears it.
            m_data = null;
            m_ActingRandomly = false;
            m_AttackMode = true;
            m_GettingKilled = false;

            CancelInvoke("AttackEvent");
            
			setAnimation("Attack");
			Singleton<AudioManager>.Instance.PlayFX("g_scorpion_bite", transform);
            // The attack animation ends by going back to random wandering.
            Invoke("AttackAnimEvent", SCORPION_ATTACK_TIME);
        }
    }

    protected void AttackAnimEvent()
    {
        SwitchToRandomMove();
    }

    public void SwitchToIdle()
    {
        m_ActingRandomly = false;
        m_AttackMode = false;

        setIdle();
    }

    protected void SwitchToRandomMove()
    {
        m_AttackMode = false;
		m_victimAttackTime = 0;
        CurrentActionObject = null;
        m_ActingRandomly = true;

        // Once removal has begun, the scorpion idles instead of wandering.
        if (GettingKilled)
        {
            SwitchToIdle();
        }
        else
        {
            RandomMove();
        }
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);

        // A scorpion that reaches a field while not wandering stops there.
        if (!m_ActingRandomly)
        {
            SwitchToIdle();
        }
    }

    public override void OnFakeActionStarted()
    {
        TimeToDie();
    }

    public override void OnFakeCreatureArrived(float workTime = 0.0f)
    {
        SwitchToDeath(workTime);
    }

    public override void OnFakeActionFinished()
    {
        Utils.SetVisible(gameObject, false);
        base.OnFakeActionFinished();
    }

    public override bool IsTargetInRange(Field target)
    {
        // For example, a target 80 units from the starting field is out of range, since 80 > 75.
        float distance = Vector2.Distance(target.transform.position, m_StartingField.transform.position);
        if (distance > SCORPION_MAX_DISTANCE)
        {
            return false;
        }
        return true;
    }

    // Dies on its own
    public void SwitchToDeath(float workTime)
    {
        // The kill waits for the fake creature's work time plus 0.1 seconds.
        Invoke("killYourself", workTime + 0.1f);
        Singleton<AudioManager>.Instance.PlayFX("g_scorpion_disappear", transform);
    }

    protected override void killYourself()
    {
        m_IsAlive = false;
		
		SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
    	profileData.TrophyAnimalCount++;
		Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1);
		// Tiers unlock only when the count equals exactly 1, 25 or 100.
		switch(profileData.TrophyAnimalCount) {
		case 1:
			profileData.UnlockTrophy("trophyRealAnimals", 1);
			break;
		case 25:
			profileData.UnlockTrophy("trophyRealAnimals", 2);
			break;
		case 100:
			profileData.UnlockTrophy("trophyRealAnimals", 3);
			break;
		}
		
        base.killYourself();
    }

    private void OnActorNotifiesScorpion(CreatureBase creature)
    {
        // Ignores the creature when the scorpion is dead or being removed, the creature cannot be
        // dazed, an attack is already running, or the creature is working.
        if (!m_IsAlive || m_GettingKilled)
        {
             return;
        }
        
        if (!creature.CanBeDazed)
        {
            return;
        }
        
        if (m_AttackMode)
        {
            return;
        }
        
        if (creature.WorkInProgress)
        {
            return;
        }
		
		
		// Only creatures on the scorpion's current or previous field count, and not ones already
		// heading for its fake obstacle.
		if(creature.ParentField == ParentField || creature.ParentField == PreviousField) {
			if(creature.TargetObj != m_FakeObstacle) 
				PreAttack(creature);
		}
    }
	
	public void PreAttack(CreatureBase victim) {
		// Worked example: at distance 70 with radius 30, the scorpion subtracts 20 and gets 50; at
		// speed 25 the attack is timed for 2 s. If an attack is already pending, it is moved only
		// when the new time is sooner.
		float remainingDistance = Vector2.Distance(victim.transform.position, transform.position);
		if(remainingDistance > SCORPION_ATTACK_RADIUS) {
			remainingDistance -= (SCORPION_ATTACK_RADIUS - 10);
			float timeToAttack = remainingDistance / victim.GetSpeed();
			if(m_victimAttackTime != 0) {
				if(m_victimAttackTime > timeToAttack) {
					ScorpionLookAt(victim);
					m_victim = victim;
					m_instatnt = false;
					m_victimAttackTime = timeToAttack;
					CancelInvoke("AttackEvent");
					Invoke("AttackEvent", timeToAttack);
				}
			}
			else {
				ScorpionLookAt(victim);
				m_victim = victim;
				m_instatnt = false;
				m_victimAttackTime = timeToAttack;
				Invoke("AttackEvent", timeToAttack);
			}
		}
		else { //INSTANT!
			// Inside the radius the attack happens in the same call, with no timer.
			m_victim = victim;
			m_instatnt = true;
			ScorpionLookAt(victim);
			AttackEvent();
		}
	}
	
	private void AttackEvent() {
		// A scheduled attack checks the distance again; if the victim has moved out of the radius,
		// the target is dropped and the scorpion wanders.
		if(!m_instatnt) {
			float remainingDistance = Vector2.Distance(m_victim.transform.position, transform.position);
			if(remainingDistance > SCORPION_ATTACK_RADIUS) {
				PostAttack();
                SwitchToRandomMove();
				return;
			}
		}
		
		//Di ne napadaj poteka bitka
		if(!m_AttackMode && m_victim.CanBeDazed && !m_victim.WorkInProgress) {
			// Any other pending attack is cancelled before attacking, so only one daze starts.
			CancelInvoke("AttackEvent");
			PerformAIAction("attack");
	        StartCoroutine(m_victim.Daze(this));
		}
		else {
			SwitchToRandomMove();	
		}
	}
	
	private void PostAttack() {
		CancelInvoke("AttackEvent");
		m_victim = null;
	}
	
	private void ScorpionLookAt(CreatureBase victim) {
		// Faces a point 10 units below the victim.
		LookAt(victim.transform.position - new Vector3(0,10,0));
	}

    //Handle death!
    void TimeToDie()
    {
		// Both timers are cancelled so no attack or return to wandering fires during removal.
		if(IsInvoking("AttackEvent")) {
        	CancelInvoke("AttackEvent");
		}
		
		if(IsInvoking("AttackAnimEvent")) {
			CancelInvoke("AttackAnimEvent");
		}
		
		m_ActingRandomly = false;
        SwitchToIdle();

        // Set after SwitchToIdle, so any later SwitchToRandomMove call idles instead of moving.
        GettingKilled = true;
        m_data = null;
        m_path = null;
    }
	
	void OnBonusFastRun()
	{
		// Fires a pending scheduled attack at once; AttackEvent still checks the distance unless
		// the attack was instant.
		if(IsInvoking("AttackEvent")) {
			CancelInvoke("AttackEvent");
			AttackEvent();
		}
	}
}

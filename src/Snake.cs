/*
 * Obstacle creature that stands on its nearest field until a fake action removes it. When that
 * action finishes, it spawns a one-shot particle effect, plays a sound, kills itself and counts
 * toward the animal trophies. A flipx field mirrors it horizontally, and its raycast priority
 * falls to zero once it is dead or has no field.
 */
using UnityEngine;

public class Snake : ObstacleCreature
{
    public Object m_DestroyEffectPrefab;

    private bool m_IsAlive;
    
    override public string UniqueID
    {
        get
        {
            // Snakes owned by a home report no id; others use their name and current position.
            if (m_Home != null)
            {
                return null;
            }

            return string.Format("{0}_{1}_{2}_creature",
                name,
                transform.position.x,
                transform.position.y);
        }
    }

    protected override void Awake()
    {
		
		base.Awake();
        DynamicFields liveObjectParams = GetComponent<DynamicFields>();
        if (liveObjectParams != null && liveObjectParams.HasField("flipx") && Utils.ToBool(liveObjectParams.GetValue("flipx")))
        {
            // Sets the x scale to exactly -1, whatever its earlier size.
            transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);
        }
		
		m_FakeObstacle.FakeDead = true;
        m_ParentField = Field.FindNearest(this);
        m_IsAlive = true;
		
        IsAtHome = false;
        m_AttackMode = false;
        m_ActingRandomly = true;
		
			
		
		_sfx.SFX = "g_snake";
		_sfx.Interval = new Vector2(15.0f,30.0f);
		
		setAnimation("General", "Idle", 1.0f, UnityEngine.Random.value);
		
    }
	
	public void Start() {
		
		// A snake already marked dead by Start begins hidden.
		ChangeVisibility(m_IsAlive);
	}
	
    public override void StateContextNotFound()
    {
        if (m_Home != null)
        {
            return;
        }
        
        // Already killed (and counted) before the save; it only goes.
        m_IsAlive = false;
        base.killYourself();
    }    

    //Fake action handling
    public override void OnFakeActionStarted()
    {
        // Only wandering stops here; death waits until the fake action finishes.
        m_ActingRandomly = false;
    }

    public override void OnFakeActionFinished()
    {
        SwitchToDeath();
		Singleton<AudioManager>.Instance.PlayFX("g_snake_disappear", transform.position);
        base.OnFakeActionFinished();
    }

    //"Death"
    private void SwitchToDeath()
    {
        // The prefab must carry a ParticleSystem on its root object.
        ParticleSystem deathEffect = (Instantiate(m_DestroyEffectPrefab, transform.position, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
        deathEffect.loop = false;
        StartCoroutine(Utils.PlayEffect(deathEffect, false));
        killYourself();
    }

    protected override void killYourself()
    {
        m_IsAlive = false;
		
		SaveData profileData = Singleton<SaveManager>.Instance.ProfileData;
    	profileData.TrophyAnimalCount++;
		Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAnimals", 1);
		// As with the scorpion, tiers unlock only at counts of exactly 1, 25 and 100.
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

	public override int GetRaycastPriority()
	{
        // Priority is 0 with no field or when dead, 1 when its field is unreachable, and 3
        // otherwise.
        if (m_ParentField == null)
        {
            return 0;
        }
		
        if (!m_IsAlive)
        {
			return 0;
        }
		
        if (!m_ParentField.IsReachable)
        {
            return 1;
        }
		
        return 3;
	}
}

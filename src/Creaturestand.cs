/*
 * A levelled obstacle that acts as a home and spawns Worker creatures. It spawns one when it
 * starts at a level above zero, one for each finished action, and on load enough to cover the gap
 * up to the saved level. Each worker is given this home and ParentField, registered with
 * ResourceManager, named with the running count and handed any registered water tank. The latest
 * spawn is kept in m_inhabitant, which receives later water tanks and the happy look at level end.
 */
using System;
using UnityEngine;

public class Creaturestand : LevelingObstacle
{
    public GameObject m_BuildIcon;

    public UnityEngine.Object m_spawnPrefab;
    protected string m_WorkerName = "Creature";
    protected HumanResourceType m_WorkerType;
    protected Worker m_inhabitant;
    private HomeObject m_HomeObject;

    protected override void Start() {
        base.Start();
        m_HomeObject = GetComponent<HomeObject>();
        m_HomeObject.ParentField = ParentField;
        
        // The override below also hides m_BuildIcon unless the starting frame gives level 0.
        setLevel(m_FrameAssist.Frame, true);
        // Only one creature is spawned here, whatever the level above zero.
        if(m_level > 0) {
            SpawnCreature();
        }
    }

    public override void Load(StateContext ctx)
    {
    	var targetLevel = Convert.ToInt32(ctx["level"]);
        // Spawns one worker for each level from the current m_level up to the saved level, before
        // base.Load runs; m_level 1 and a saved 3 spawn two, and a saved level not above m_level
        // spawns none.
        for(var i = m_level; i < targetLevel; i++) {
            SpawnCreature();
        }

        base.Load(ctx);
    }

    protected override void OnActionFinish()
    {
        SpawnCreature();
        base.OnActionFinish();
    }

    protected override void setLevel(int level, bool init)
    {
        base.setLevel(level, init);
        Utils.SetVisible(m_BuildIcon, level == 0);
    }

    private void SpawnCreature(bool init = false)
    {
        GameObject obj = Instantiate(m_spawnPrefab, ParentField.getNeighbor(0).GetComponent<Transform>().position, Quaternion.identity) as GameObject;
        Worker inhabitant = obj.GetComponent<Worker>();
        inhabitant.setHome(m_HomeObject);
        inhabitant.ParentField = ParentField;
        // Each spawn replaces m_inhabitant, so only the latest worker gets water tanks forwarded
        // later and the level-end happy look.
        m_inhabitant = inhabitant;    
       
		//add to resources
		Singleton <ResourceManager>.Instance.AddHumanResource(m_WorkerType, inhabitant);

        //set name of the object
        obj.name = m_WorkerName + Singleton<ResourceManager>.Instance.GetHumanResourceCount(m_WorkerType);
        if(m_RegisteredWaterTank != null) {
            inhabitant.RegisterWaterTank(m_RegisteredWaterTank);
        }

		// Start, Load and OnActionFinish all use the default, so each of their spawns also starts
		// the next chained task.
		if (!init) {
        	Singleton<ChainManager>.Instance.startNextChainedTask(inhabitant);
		}
    }

    public override bool isDead()
    {
        return m_level == 0;
    }

    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();

        //change appearance
        if(m_inhabitant != null && m_inhabitant.IsAtHome
			&& Singleton<LevelManager>.Instance.CurrentLevel.HappyEnd) {
            m_inhabitant.ChangeVisibility(true);
            m_inhabitant.setHappy();
        }
    }

    public override void RegisterWaterTank(WaterTank tank)
    {
        base.RegisterWaterTank(tank);

        // Forwarding only happens once base has stored a tank, and only to the latest worker.
        if(m_inhabitant != null && m_RegisteredWaterTank != null) {
            m_inhabitant.RegisterWaterTank(tank);
        }
    }
}

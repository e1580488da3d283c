/*
 * Sets up a raft goal as an invisible marker configured from DynamicFields. Awake reads its goal
 * index, spawner, optional gate and wait range. Start then registers these with that RaftSpawner
 * together with the nearest field, and rafts later look them up by path index through GetGoal,
 * GetGate and GetWaitTime.
 */
using UnityEngine;

public class RaftGoal : ObjectBase
{
    //<fields>
    private GameObject RaftGateObj;
    private int RaftGoalId;
    private float RaftWaitTimeMin;
    private float RaftWaitTimeMax;
    private GameObject RaftSpawnerObj;
    private Vector2 RaftWaitTime;
    //</fields>


    //<methods>
    protected override void Awake()
    {
        DynamicFields df = GetComponent<DynamicFields>();
        // The marker is hidden as soon as it wakes.
        Utils.SetVisible(gameObject, false);
        if (df != null)
        {
            if (df.HasField("raftgateid"))
            {
                // Gate and spawner are found by scene object name, so each id must match a
                // GameObject name.
                this.RaftGateObj = GameObject.Find(df.GetValue("raftgateid").ToString());
            }
            else
            {
                this.RaftGateObj = null;
            }
            if (df.HasField("raftgoalid"))
            {
                // Utils.ToInt is given 0 as the fallback value for the goal id.
                this.RaftGoalId = Utils.ToInt(df.GetValue("raftgoalid"), 0);
            }
            else
            {
                Debug.LogError("Raft spawner error: no raftgoalid value set");
            }
            if (df.HasField("raftspawnerid"))
            {
                this.RaftSpawnerObj = GameObject.Find(df.GetValue("raftspawnerid").ToString());
            }
            else
            {
                Debug.LogError("Raft spawner error: no raftspawnerid value set");
            }
            if (df.HasField("raftwaittime"))
            {
                Vector2 waitTime = Utils.ToVector2(df.GetValue("raftwaittime"));
                this.RaftWaitTime = waitTime;
                this.RaftWaitTimeMin = waitTime.x;
                this.RaftWaitTimeMax = waitTime.y;
            }
            else
            {
                // Without a wait time the range is (0, 0), so a raft leaves a goal as soon as it
                // arrives.
                Vector2 noWait = new Vector2(0f, 0f);
                this.RaftWaitTime = noWait;
                this.RaftWaitTimeMin = noWait.x;
                this.RaftWaitTimeMax = noWait.y;
            }
        }
        base.Awake();
    }

    protected override void Start()
    {
        // A goal without a gate registers a null gate; Raft checks for null before opening or
        // closing one.
        if (this.RaftGateObj == null)
        {
            this.RaftSpawnerObj.GetComponent<RaftSpawner>().AddGoal(this.RaftGoalId, null, this.RaftWaitTime, Field.FindNearest(this));
            return;
        }
        this.RaftSpawnerObj.GetComponent<RaftSpawner>().AddGoal(this.RaftGoalId, this.RaftGateObj.GetComponent<Obstacle>(), this.RaftWaitTime, Field.FindNearest(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.RaftSpawnerObj = null;
    }
    //</methods>


}

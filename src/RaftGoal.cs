using UnityEngine;

/// <summary>
/// Marker for one raft stop; on Start it registers its id, optional gate, wait range and nearest
/// field with the spawner.
/// </summary>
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
        DynamicFields component = base.GetComponent<DynamicFields>();
        Utils.SetVisible(base.gameObject, false);
        if (component != null)
        {
            if (component.HasField("raftgateid"))
            {
                // Gate and spawner are found by GameObject name from the level's dynamic fields.
                this.RaftGateObj = GameObject.Find(component.GetValue("raftgateid").ToString());
            }
            else
            {
                this.RaftGateObj = null;
            }
            if (component.HasField("raftgoalid"))
            {
                this.RaftGoalId = Utils.ToInt(component.GetValue("raftgoalid"), 0);
            }
            else
            {
                Debug.LogError("Raft spawner error: no raftgoalid value set");
            }
            if (component.HasField("raftspawnerid"))
            {
                this.RaftSpawnerObj = GameObject.Find(component.GetValue("raftspawnerid").ToString());
            }
            else
            {
                Debug.LogError("Raft spawner error: no raftspawnerid value set");
            }
            if (component.HasField("raftwaittime"))
            {
                Vector2 vector = Utils.ToVector2(component.GetValue("raftwaittime"));
                this.RaftWaitTime = vector;
                this.RaftWaitTimeMin = vector.x;
                this.RaftWaitTimeMax = vector.y;
            }
            else
            {
                // No wait time means the raft leaves a stop at once.
                Vector2 vector2 = new Vector2(0f, 0f);
                this.RaftWaitTime = vector2;
                this.RaftWaitTimeMin = vector2.x;
                this.RaftWaitTimeMax = vector2.y;
            }
        }
        base.Awake();
    }

    protected override void Start()
    {
        // Start runs after every Awake, so the spawner named here already exists; if that name is
        // missing this throws.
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

/*
 * Runs a raft that carries one resource or a coin along a path of goals held by its RaftSpawner.
 * GenerateNewResource or GenerateNewCoin hides all cargo, picks one item and fades the raft in.
 * MoveToNextGoal sends it to the goal at the current path index, and OnArrival opens any gate
 * there, makes the cargo collectable and schedules the next move after a random wait. When the
 * spawner has no further goal, the raft fades out, rewinds its index and reports to the spawner
 * through RaftKilled. A fake action on the cargo pauses that schedule until the work finishes.
 */
using System;
using System.Collections;
using UnityEngine;

public class Raft : ObstacleCreature
{
    //<fields>
    private Obstacle[] m_ResourceList;
    private CoinRaft m_Coin;
    /// <summary>
    /// Gate of the goal the raft last reached, or null when that goal has no gate.
    /// </summary>
    private Obstacle m_CurrentGate;
    private Obstacle m_Resource;
    private string m_GeneratedResource;
    private string m_LastGenResource;
    private ParticleSystem m_Wake;
    /// <summary>
    /// Index into the spawner's path; it goes up after each arrival and back to 0 when the path
    /// ends.
    /// </summary>
    private int m_CurrentPathId;
    private float m_RndSpeed;
    private RaftSpawner m_parentSpawner;
    private bool m_HasCoin;
    
    private int m_ResTypeCount;
    //</fields>


    //<properties>
    public bool HasCoin
    {
        get
        {
            return m_HasCoin;
        }
        set
        {
            m_HasCoin = value;
        }
    }
    //</properties>


    //<methods>
    protected override void Awake()
    {
        base.Awake();
        this.m_FakeObstacle.FakeDead = false;
        this.m_CurrentPathId = 0;
        this.Offset = new Vector3(0f, 0f, 0f);
        this.m_ResourceList = new Obstacle[5];
        // Children are matched by exact name to fill the cargo slots and find the wake particles
        // and the coin; a child that isn't there leaves its slot null.
        foreach (Transform transform in gameObject.transform)
        {
            string name = transform.name;
            if (name != null)
            {
                if (!(name == "Tool"))
                {
                    if (!(name == "Wood"))
                    {
                        if (!(name == "Rock"))
                        {
                            if (!(name == "Seed"))
                            {
                                if (!(name == "Wake"))
                                {
                                    if (name == "CoinRaft")
                                    {
                                        this.m_ResourceList[4] = transform.GetComponent<CoinRaft>();
                                        this.m_Coin = transform.GetComponent<CoinRaft>();
                                    }
                                }
                                else
                                {
                                    this.m_Wake = transform.GetComponent<ParticleSystem>();
                                }
                            }
                            else
                            {
                                this.m_ResourceList[3] = transform.GetComponent<Obstacle>();
                            }
                        }
                        else
                        {
                            this.m_ResourceList[2] = transform.GetComponent<Obstacle>();
                        }
                    }
                    else
                    {
                        this.m_ResourceList[1] = transform.GetComponent<Obstacle>();
                    }
                }
                else
                {
                    this.m_ResourceList[0] = transform.GetComponent<Obstacle>();
                }
            }
        }
        // Starts fully transparent, with no fade time.
        this.RaftFadeTo(true, false);
    }

    public Obstacle GeneratedResource()
    {
        return this.m_Resource;
    }

    public void HideAllResources()
    {
        // Every slot goes back to alive with collision off, and the coin is hidden with its
        // collider disabled; SelectResource then marks only the chosen item dead.
        foreach (Obstacle obstacle in this.m_ResourceList)
        {
            obstacle.EnableCollision = false;
            obstacle.makeAlive();
        }
        this.m_Coin.HideCoin();
        this.m_Coin.GetComponent<CircleCollider2D>().enabled = false;
    }

    public void SelectResource(string name)
    {
        // An unknown name logs an error and keeps the previously selected resource, which is still
        // marked dead afterwards.
        switch (name)
        {
            case "Tool":
                this.m_Resource = this.m_ResourceList[0];
                break;
            case "Wood":
                this.m_Resource = this.m_ResourceList[1];
                break;
            case "Rock":
                this.m_Resource = this.m_ResourceList[2];
                break;
            case "Seed":
                this.m_Resource = this.m_ResourceList[3];
                break;
            case "CoinRaft":
                this.m_Resource = this.m_ResourceList[4];
                this.m_Coin.ShowCoin();
                break;
            default:
                Debug.LogError("Raft Error: Resource Not Found");
                break;
        }
        this.m_Resource.makeDead();
    }

    public void SetParentSpawner(RaftSpawner parent)
    {
        this.m_parentSpawner = parent;
    }

    public void MoveToNextGoal()
    {
        // Leaving a goal takes the cargo out of play: collision off and any chain on it removed.
        this.m_Resource.EnableCollision = false;
        if (this.m_Resource.Chained)
        {
            Singleton<ChainManager>.Instance.RemoveFromChainList(this.m_Resource);
        }
        if (this.m_CurrentGate != null)
        {
            // Cargo that is alive again, as after a finished fake action, closes the gate after
            // 0.4 seconds; cargo still dead closes it at once.
            if (!this.m_Resource.isDead())
            {
                Invoke("MakeCurrentGateDead", 0.4f);
            }
            else
            {
                this.MakeCurrentGateDead();
            }
        }
        Field goal = this.m_parentSpawner.GetGoal(this.m_CurrentPathId);
        if (goal != null)
        {
            this.Goto(goal);
            // The wake is aimed from the heading to the new target before it starts playing.
            if (this.m_TargetField != null)
            {
                this.m_Wake.startRotation = Mathf.Deg2Rad * (this.GetDirection() + 90f);
            }
            this.m_Wake.Play();
            // The sail sound plays only on the last leg, with the cargo still dead and the sound
            // not already playing.
            if (this.m_parentSpawner.GetGoal(this.m_CurrentPathId + 1) == null && this.m_Resource.isDead() && !Singleton<AudioManager>.Instance.IsPlayingFX("g_raft_set_sail"))
            {
                Singleton<AudioManager>.Instance.PlayFX("g_raft_set_sail");
            }
        }
        else
        {
            // No goal at this index means the path is over: fade out over one second, rewind the
            // index and notify the spawner.
            this.RaftFadeTo(false, false);
            this.m_CurrentPathId = 0;
            this.m_parentSpawner.RaftKilled(this);
        }
    }

    public void MakeCurrentGateDead()
    {
        this.m_CurrentGate.makeDead();
    }

    public override void OnArrival(Field target)
    {
        base.OnArrival(target);
        this.m_Wake.Stop();
        // The gate and wait time are looked up with the index before it goes up at the end of this
        // method.
        this.m_CurrentGate = this.m_parentSpawner.GetGate(this.m_CurrentPathId);
        if (this.m_CurrentGate != null)
        {
            this.m_CurrentGate.makeAlive();
        }
        if(!Singleton<AudioManager>.Instance.IsPlayingFX("g_raft_moor")) Singleton<AudioManager>.Instance.PlayFX("g_raft_moor");
        Vector2 raftWaitTime = this.m_parentSpawner.GetWaitTime(this.m_CurrentPathId);
        // The wait is a random value between the goal's minimum and maximum; a goal with a range
        // of (0, 0) moves on at once.
        float waitTime = UnityEngine.Random.Range(raftWaitTime.x, raftWaitTime.y);
        if (this.HasCoin)
        {
            this.m_Coin.GetComponent<CircleCollider2D>().enabled = true;
        }
        // The cargo becomes collectable on the arrival field and names this raft as its
        // controlling creature.
        this.m_Resource.EnableCollision = true;
        this.m_Resource.ParentField = target;
        this.m_Resource.ControllingCreature = GetComponent<Raft>();
        // The next move is scheduled before the index goes up, so MoveToNextGoal then looks up the
        // following goal.
        Invoke("MoveToNextGoal", waitTime);
        this.m_CurrentPathId++;
    }

    public override void OnFakeActionStarted()
    {
        // Work on the cargo cancels the pending departure, so the raft stays while a creature
        // works.
        CancelInvoke("MoveToNextGoal");
        base.OnFakeActionStarted();
    }

    public override void OnFakeActionFinished()
    {
        // Finishing the work schedules the departure with no delay and marks the cargo alive,
        // which makes the gate close after the 0.4 second delay.
        Invoke("MoveToNextGoal", 0f);
        this.m_Resource.makeAlive();
        base.OnFakeActionFinished();
    }

    public override void OnFakeCreatureArrived(float workTime)
    {
        base.OnFakeCreatureArrived(workTime);
    }

    public void GenerateNewResource(string res)
    {
        // Splitting with no separator splits on whitespace, so "Wood Rock" picks one of
        // the two at random.
        string[] resources = res.Split();
        int count = resources.Length;
        this.HideAllResources();
        if (count > 1)
        {
            int index = UnityEngine.Random.Range(0, count);
            string name = resources[index];
            this.SelectResource(name);
        }
        else
        {
            this.SelectResource(resources[0]);
        }
        this.RaftFadeTo(false, true);
    }

    public void GenerateNewCoin(Vector3 coinProbabs)
    {
        // The three components are weights: (5, 3, 2) gives limits 5, 8 and 10, so a roll of 0 to
        // 4 picks Coin, 5 to 7 Coin2 and 8 to 9 Coin3.
        int coinLimit = (int)coinProbabs.x;
        int coin2Limit = coinLimit + (int)coinProbabs.y;
        int coin3Limit = coin2Limit + (int)coinProbabs.z;
        int roll = UnityEngine.Random.Range(0, coin3Limit);
        string coinName = string.Empty;
        if (roll < coinLimit)
        {
            coinName = "Coin";
        }
        else if (roll < coin2Limit)
        {
            coinName = "Coin2";
        }
        else if (roll < coin3Limit)
        {
            coinName = "Coin3";
        }
        this.m_Coin.SetCoins(coinName);
        this.HideAllResources();
        this.SelectResource("CoinRaft");
        this.RaftFadeTo(false, true);
    }

    public void SetSpeed(int speed)
    {
        this.m_Speed = speed;
    }

    protected override void FixedUpdate()
    {
        if (this.m_data != null)
        {
            // Share of the current segment covered, as elapsed time times speed over segment
            // length; at 1 or more the raft snaps to the end and steps to the next segment.
            float done = (Time.time - this.m_data.StartTime) * this.m_Speed * WORKER_SPEED_MOD / this.m_data.Length;
            if (done >= 1f)
            {
                transform.position = Vector3.Lerp(this.m_data.Begin, this.m_data.End, 1f);
                this.Step();
            }
            else
            {
                transform.position = Vector3.Lerp(this.m_data.Begin, this.m_data.End, done);
            }
        }
        // Sound effects follow the raft only while it is rendered.
        if (renderer != null && renderer.enabled)
        {
            this._sfx.Update(transform);
        }
    }

    protected override void Step()
    {
        base.Step();
        if (this.m_TargetField != null)
        {
            // The wake trails behind the heading.
            this.m_Wake.startRotation = Mathf.Deg2Rad * (this.GetDirection() + 90f);
        }
    }

    public float GetDirection()
    {
        // A target straight above gives 0, one straight below 180 and one to the left 270.
        Vector2 target = this.m_TargetField.transform.position;
        int directions = 360;
        float stepAngle = 360f / directions;
        // The result is a whole-degree heading from 0 to 359.
        return (directions / 2 - (int)((Mathf.Atan2(transform.position.y - target.y, transform.position.x - target.x) * Mathf.Rad2Deg - 90f - stepAngle / 2f) / stepAngle)) % directions;
    }

    public void setDirection(int direction)
    {
        // Maps a 16-way direction index to a wake rotation: index 0 becomes 16 + 8 = 24, wraps to
        // 8, and gives 8 × -22.5 - 90 = -270 degrees.
        direction = 16 - direction;
        direction += 8;
        if (direction > 15)
        {
            direction -= 16;
        }
        this.m_Wake.startRotation = Mathf.Deg2Rad * (direction * -22.5f - 90f);
    }

    protected override void OnDestroy()
    {
        // Releases the spawner reference when the raft is destroyed.
        this.m_parentSpawner = null;
    }

    public void RaftFadeTo(bool instant, bool visible)
    {
        float time = 1f;
        if (instant)
        {
            time = 0f;
        }
        float alpha = 1f;
        if (!visible)
        {
            alpha = 0f;
        }
        // Fades only the raft's own renderer, not its children, and then the selected cargo with
        // the same time and alpha; running tweens are stopped first so two fades don't overlap.
        Hashtable ht = iTween.Hash("time", time, "alpha", alpha, "includechildren", false);
        iTween.Stop(gameObject);
        iTween.FadeTo(gameObject, ht);
        if (this.m_Resource != null)
        {
            iTween.Stop(this.m_Resource.gameObject);
            iTween.FadeTo(this.m_Resource.gameObject, ht);
        }
    }
    //</methods>

}

/*
 * Runs a lever that opens gates. Awake resolves the space-separated gateobj names to scene
 * obstacles. Each finished action plays the lever sound and, outside thief mode, makes every
 * listed gate alive.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch : Obstacle
{
    List<Obstacle> m_GateObjects = new List<Obstacle>();

    protected override void Awake()
    {
        base.Awake();

        DynamicFields fields = GetComponent<DynamicFields>();

        if (fields != null) {
            if (fields.HasField("gateobj")) {
                StringToObjects(m_DynamicFields.GetValue("gateobj"));
            }
        }
    }

    private void StringToObjects(string gates)
    {
        m_GateObjects = new List<Obstacle>();

        string[] objects = gates.Split(new char[] {' '});
        foreach (string s in objects)
        {
            // Names are looked up with GameObject.Find, so each must match an active scene object
            // that carries an Obstacle.
            m_GateObjects.Add(GameObject.Find(s).GetComponent<Obstacle>());
        }
    }

    override protected void OnActionFinish()
    {
        base.OnActionFinish();

        Singleton<AudioManager>.Instance.PlayFX("g_special_lever");
        if (!GameWorld.Instance.ThiefMode) {
            OnNormalActionFinish();
        }
    }
    
    private void OnNormalActionFinish()
    {
        // The gate-open sound plays once, and only when the list holds at least one gate.
        bool sndPlayed = false;
        foreach (Obstacle gateObj in m_GateObjects) {
            gateObj.makeAlive();
            sndPlayed = true;
        }
        if (sndPlayed) {
            Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", transform);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The home of creatures (van, stand, spawner): the field they walk back to, and a head shown on it for each inhabitant
/// while that one is at home.
/// </summary>
public class HomeObject : MonoBehaviour
{
    private Field m_ParentField;
    private List<Worker> m_HeadWorkers = new List<Worker>();
    private List<GameObject> m_Heads = new List<GameObject>();

    public Field ParentField
    {
        get
        {
            // Spawners set no field; their home is where they stand.
            if (m_ParentField == null)
            {
                m_ParentField = Field.FindNearest(this);
            }
            return m_ParentField;
        }
        set { m_ParentField = value; }
    }

    /// <summary>
    /// Shows the child named headName on the home while worker is at home.
    /// </summary>
    public void AddHead(Worker worker, string headName)
    {
        Transform head = transform.FindChild(headName);
        if (head == null)
        {
            return;
        }
        m_HeadWorkers.Add(worker);
        m_Heads.Add(head.gameObject);
        Utils.SetVisible(head.gameObject, worker.IsAtHome);
    }

    private void Update()
    {
        for (int i = 0; i < m_Heads.Count; i++)
        {
            Utils.SetVisible(m_Heads[i], m_HeadWorkers[i] != null && m_HeadWorkers[i].IsAtHome);
        }
    }
}

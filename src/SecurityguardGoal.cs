/*
 * Hidden level marker that registers its field as a patrol waypoint on a guard object found by its
 * secgid name, then deactivates itself. Wait times and the waypoint id come from secgwaittime and
 * secggoalid; if secgwaittime is missing, both wait times stay zero.
 */
using UnityEngine;

public class SecurityguardGoal : ObjectBase {

	protected override void Awake () {
        base.Awake();
        renderer.enabled = false;
		if(m_DynamicFields != null) {
			if(m_DynamicFields.HasField("secgid")) {
				string secG = m_DynamicFields.GetValue("secgid");
				int minWaitTime = 0;
				int maxWaitTime = 0;
				if(m_DynamicFields.HasField("secgwaittime")) {
					// Expects two space-separated numbers; for example, "2 6" gives a minimum of 2
					// and a maximum of 6.
					string[] splitted = m_DynamicFields.GetValue("secgwaittime").Split(new char[]{' '});
					minWaitTime = Utils.ToInt(splitted[0]);
					maxWaitTime = Utils.ToInt(splitted[1]);
				}
				if(m_DynamicFields.HasField("secggoalid")) {
					int secGGoalId = Utils.ToInt(m_DynamicFields.GetValue("secggoalid"));
					GameObject secGObj = GameObject.Find(secG);
					SecurityguardThiefMode secGTM = secGObj.GetComponent<SecurityguardThiefMode>();
					secGTM.AddGoal(secGGoalId, minWaitTime, maxWaitTime, ParentField);
				} else {
					Debug.LogError("No goalid for security guard goal!");
				}
			} else {
				Debug.LogError("No secgid for security guard goal!");
			}
		}

		gameObject.SetActive (false);
	}
}

using UnityEngine;

/// <summary>
/// Stand for Waterguys; the name and type are set before base.Start reads them.
/// </summary>
public class Waterstand : Creaturestand {
	
	protected override void Start () {
		m_WorkerName = "Waterguy";
		m_WorkerType = HumanResourceType.Waterguy;
		base.Start();
	}
}

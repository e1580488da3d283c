/*
 * Worker variant that sets its resource type to Securityguard after base setup.
 */
using UnityEngine;

public class Securityguard : Worker {

	protected override void Awake ()
	{
		base.Awake ();
		m_HumanResourceType = HumanResourceType.Securityguard;
	}
}

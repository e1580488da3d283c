/*
 * Hides the second background and mud paths at Awake; PerformM02Switch swaps backgrounds and shows
 * the muds.
 */
using UnityEngine;

public class Special_M02Controller : MonoBehaviour {

	public GameObject m_Background;
	public GameObject m_BackgroundB;
	public GameObject[] m_PathMuds;

	void Awake() {
		m_BackgroundB.SetActive(false);
		foreach (GameObject mud in m_PathMuds) {
			mud.SetActive(false);
		}
	}
	
	/// <summary>
	/// One-way switch; nothing here switches back.
	/// </summary>
	public void PerformM02Switch() {
		m_Background.SetActive(false);
		m_BackgroundB.SetActive(true);
		foreach (GameObject mud in m_PathMuds) {
			mud.SetActive(true);
		}
	}
}

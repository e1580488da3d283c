/*
 * Represents one villa upgrade slot whose child objects are its alternative sub-upgrades, numbered
 * by the last character of their names. Awake collects the children into an array indexed by that
 * number minus one and picks the owned one from the saved profile; UpgradeLevel stores that
 * number, and zero means nothing is bought. showUpgrade, fadeInUpgrade and fadeOutUpgrade toggle
 * renderers so that at most one sub-upgrade is drawn, and the parent sprite is hidden when that
 * sub-upgrade's data asks for it. RefreshData re-reads the level from the save.
 */
using System.Collections;
using UnityEngine;

public class VillaUpgradeElement : MonoBehaviour
{
	private const float FADE_TIME = 0.2f;
	/// <summary>
	/// Shared tween arguments that fade only this object's own renderer, leaving children out.
	/// </summary>
	static Hashtable FADE_IN_ARGS = iTween.Hash("includechildren", false, "alpha", 1.0f, "time", FADE_TIME);
	static Hashtable FADE_OUT_ARGS = iTween.Hash("includechildren", false, "alpha", 0.0f, "time", FADE_TIME);

	public string FixWindowName { get; set; }

	BalanceManager.VillaData m_VillaData;
	VillaSubupgradeElement m_CurrentUpgrade;
	VillaSubupgradeElement[] m_Upgrades;
	/// <summary>
	/// Zero means nothing bought; level n selects m_Upgrades[n - 1].
	/// </summary>
	int m_UpgradeLevel;
	static VillaUpgradeElement[] s_Elements;

	public int UpgradeLevel {
		get {
			return m_UpgradeLevel;
		}
		set {
			// Values must stay between 0 and the number of sub-upgrades, or the index goes out of
			// range.
			m_UpgradeLevel = value;
			if (value > 0) {
				m_CurrentUpgrade = m_Upgrades [value - 1];
			} else {
				m_CurrentUpgrade = null;
			}
		}
	} // UpgradeLevel

	public VillaSubupgradeElement Upgrade {
		get {
			return m_CurrentUpgrade;
		}
	} // Upgrade

	public bool IsBought {
		get {
			return UpgradeLevel > 0;
		}
	} // IsBought

	public bool HasChoice {
		get {
			// True when there are at least two alternative sub-upgrades to pick from.
			return m_Upgrades.Length > 1;
		}
	} // HasChoice

	/// <summary>
	/// A bought slot with alternatives, which lets the player switch between choices.
	/// </summary>
	public bool IsChangeable {
		get {
			return HasChoice && IsBought;
		}
	} // IsChangeable

	public VillaSubupgradeElement[] Upgrades {
		get {
			return m_Upgrades;
		}
	} // Upgrades

	public BalanceManager.VillaData Data {
		get {
			return m_VillaData;
		}
	} // Data

	public bool HideLayer { get; private set; }

	void Awake()
	{
		SaveData data = Singleton<SaveManager>.Instance.ProfileData;

		m_VillaData = Singleton<BalanceManager>.Instance.GetVillaData(gameObject);
		// One slot per child, so the name numbers must run from 1 to the child count without
		// repeats.
		m_Upgrades = new VillaSubupgradeElement[transform.childCount];
		foreach (Transform child in transform) {
			// For example, a child named roof2 gives subId 2 and fills m_Upgrades[1].
			int subId = Utils.ToInt(child.name.Substring(child.name.Length - 1), 0);
			m_Upgrades [subId - 1] = child.GetComponent<VillaSubupgradeElement>();

			// Select which upgrade to show
			if (data == null) {
				UpgradeLevel = 0;
			} else if (m_CurrentUpgrade == null && data.HasUpgrade(child.name)) {
				UpgradeLevel = subId;
			}
		}

		if (m_VillaData != null) {
			// Any value other than exactly the empty string, including null, sets HideLayer to
			// true.
			HideLayer = string.Empty != m_VillaData.UpgradeHideLayers;
		}

		showUpgrade();
	}

	/// <summary>
	/// Shows the selected upgrade
	/// </summary>
	public void showUpgrade()
	{
		// With a current upgrade only it is drawn; with none, every sub-upgrade is hidden and the
		// parent sprite is shown.
		if (m_CurrentUpgrade != null) {
			foreach (VillaSubupgradeElement child in m_Upgrades) {
				child.renderer.enabled = (child == m_CurrentUpgrade);
			}

			// The parent sprite is hidden only when the current upgrade asks for it, and shown
			// again otherwise, as after a preview of one that hides it.
			renderer.enabled = !m_CurrentUpgrade.HideParent;
		} else {
			foreach (VillaSubupgradeElement upgrade in m_Upgrades) {
				upgrade.renderer.enabled = false;
			}
			renderer.enabled = true;
		}
	}

	/// <summary>
	/// A positive level previews that sub-upgrade whether or not it is owned, e.g. level 2 shows
	/// m_Upgrades[1]; zero shows the current upgrade.
	/// </summary>
	public void fadeInUpgrade(int level = 0)
	{
		foreach (VillaSubupgradeElement child in m_Upgrades) {
			child.renderer.enabled = false;
		}

		// Find the upgrade given
		VillaSubupgradeElement upgradeElement = null;

		if (level > 0) {
			upgradeElement = m_Upgrades [level - 1];
		} else {
			upgradeElement = m_CurrentUpgrade;
		}

		if (upgradeElement != null) {
			upgradeElement.renderer.enabled = true;
			renderer.enabled = !upgradeElement.HideParent;
		} else {
			renderer.enabled = true;
		}
	}

	/// <summary>
	/// Restores the display to the owned sub-upgrade, undoing any preview from fadeInUpgrade.
	/// </summary>
	public void fadeOutUpgrade()
	{
		foreach (VillaSubupgradeElement child in m_Upgrades) {
			child.renderer.enabled = false;
		}
		if (m_CurrentUpgrade) {
			m_CurrentUpgrade.renderer.enabled = true;
			renderer.enabled = !m_CurrentUpgrade.HideParent;
		} else {
			renderer.enabled = true;
		}
	}

	public void RefreshData()
	{
		SaveData data = Singleton<SaveManager>.Instance.ProfileData;
		// Reset first so a slot with no saved sub-upgrade ends at level 0.
		UpgradeLevel = 0;
		foreach (VillaSubupgradeElement upgrade in m_Upgrades) {
			if (data.HasUpgrade(upgrade.name)) {
				string tmp = upgrade.name;
				// The level comes from the first sub-upgrade in array order that the save records;
				// for example pool3 gives level 3.
				UpgradeLevel = Utils.ToInt(tmp.Substring(tmp.Length - 1), 0);
				break;
			}
		}
	} // RefreshData

	public static VillaUpgradeElement[] AllUpgrades {
		get {
			// Searches the scene on every access and returns a new array each time.
			return GameObject.FindObjectsOfType<VillaUpgradeElement>();
		}
	}
}

using UnityEngine;

/// <summary>
/// Class that encapsulates a subupgrade (the different sprites) in the villa
/// </summary>
public class VillaSubupgradeElement : MonoBehaviour
{
	BalanceManager.VillaData m_VillaData;

	private BalanceManager.VillaData VillaData {
		get {
			return m_VillaData;
		}
	}

	/// <summary>
	/// False when there is no balance data; true when UpgradeHideLayers holds any text, meaning the
	/// parent sprite is hidden under this one.
	/// </summary>
	public bool HideParent {
		get {
			if (m_VillaData == null)
				return false;
			return !string.IsNullOrEmpty(m_VillaData.UpgradeHideLayers);
		}
	}

	void Awake()
	{
		// Cached once on Awake, so balance data changed later is not seen by HideParent or Data.
		m_VillaData = Singleton<BalanceManager>.Instance.GetVillaData(gameObject);
	}

	public BalanceManager.VillaData Data {
		get {
			return m_VillaData;
		}
	}
}

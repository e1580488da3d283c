/*
 * Decides from the saved profile and each upgrade's balance data whether any villa upgrade is
 * affordable, and redraws the upgrade elements under this object from saved progress. Both static
 * checks scan every VillaUpgradeElement in the scene and compare its cost with the villa money,
 * where an equal amount counts as affordable. Only IsGotoVilla writes back: it sets the first-time
 * flag and saves the profile.
 */
using UnityEngine;
public class VillaMenu : MonoBehaviour
{
	public VillaMenu()
	{
	}
	//-----------------------------------------------------------------------------------------------
	//
	// Public Methods
	//
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Checks if we have reached the treshold to go to villa
	/// </summary>
	public static bool IsGotoVilla()
	{
		SaveData data = Singleton<SaveManager>.Instance.ProfileData;

		// Once the flag is saved as set, this returns false for good, so the method reports true
		// at most once while the flag persists.
		if (data.VillaFirstTime) {
			return false;
		}

		foreach (VillaUpgradeElement upgrade in VillaUpgradeElement.AllUpgrades) {
			BalanceManager.VillaData villaData = Singleton<BalanceManager>.Instance.GetVillaData(upgrade.gameObject);

			// As in HasEnoughMoneyForUpgrades, an element without villa data is skipped.
			if (villaData == null) {
				continue;
			}

			// For example, a cost of 500 with 500 money passes, so the flag is stored and saved
			// before returning.
			if (villaData.UpgradeCost <= data.VillaMoneyAmount) {
				data.VillaFirstTime = true;
				Singleton<SaveManager>.Instance.SaveProfile();
				return true;
			}
		}

		return false;
	}

	public static bool HasEnoughMoneyForUpgrades()
	{
		SaveData data = Singleton<SaveManager>.Instance.ProfileData;

		foreach (VillaUpgradeElement upgrade in VillaUpgradeElement.AllUpgrades) {
			BalanceManager.VillaData villaData = Singleton<BalanceManager>.Instance.GetVillaData(upgrade.gameObject);
			if (villaData == null) {
				continue;
			}

			// Same test as IsGotoVilla but with no side effect, so it can be polled repeatedly.
			if (villaData.UpgradeCost <= data.VillaMoneyAmount) {
				return true;
			}
		}

		return false;
	}

	public void RefreshUpgradeScreen()
	{
		// Each direct child must have a VillaUpgradeElement on itself or below it; its data is
		// reloaded from the save before the display is chosen.
		foreach (Transform go in transform) {
			VillaUpgradeElement upgrade = go.GetComponentInChildren<VillaUpgradeElement>();
			upgrade.RefreshData();
			if (upgrade.UpgradeLevel > 0) {
				upgrade.fadeInUpgrade();
			} else {
				upgrade.fadeOutUpgrade();
			}
		}
	}
}

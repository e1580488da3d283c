using UnityEngine;

/// <summary>
/// Class that shows our cash in villa
/// </summary>
public class VillaSummary : MonoBehaviour
{
	string m_VillaCashTemplate;
	TextMesh m_CashTextMesh;

	int m_Cash;
	public int Cash {
		get {
			return m_Cash;
		}
		set {
			m_Cash = value;
			// The template is reapplied on every set, so the label always matches Cash; Awake must
			// run first to fill the template and text mesh.
			m_CashTextMesh.text = m_VillaCashTemplate.Replace("[MONEYAMOUNT]", m_Cash.ToString());
		}
	}

	void Awake()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		SaveData data = Singleton<SaveManager>.Instance.ProfileData;
		string player = Singleton<SaveManager>.Instance.CurrentPlayer;

		// Set the cash
		m_Cash = data.VillaMoneyAmount;
		m_VillaCashTemplate = lang.GetText("villaCash");

		// Find all text meshes inside this object to set the cash and player name
		foreach (Transform child in transform) {
			switch (child.name) {
			case "villaPlayerMoney":
				m_CashTextMesh = child.GetComponent<TextMesh>();
				m_CashTextMesh.text = m_VillaCashTemplate.Replace("[MONEYAMOUNT]", m_Cash.ToString());
				break;
			case "villaPlayerName":
				child.GetComponent<TextMesh>().text = lang.GetText("villaJillsVilla").Replace("[PLAYERNAME]", player);
				break;
			}
		}
	} // Awake
} // VillaSummary

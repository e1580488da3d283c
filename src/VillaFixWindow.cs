using UnityEngine;

/// <summary>
/// The villa's window for one upgrade: its name, cost and the level previewed, with a buy button
/// (VillaGui.BuyUpgrade, or ChangeUpgrade for a bought element that has designs to change to) and
/// a cancel button (the preview goes back). Children: "fixWindowName", "fixWindowCost",
/// "fixWindowLevel" (TextMesh), "fixWindowBuyButton", "fixWindowCancelButton" (GuiBehavior).
/// The buy button takes clicks only once a level is chosen.
/// </summary>
public class VillaFixWindow : MonoBehaviour
{
    // How far from the middle the window goes to keep clear of the upgrade.
    private const float SIDE_OFFSET = 200f;

    private VillaGui m_VillaGui;
    private VillaUpgradeElement m_Upgrade;
    private int m_Level;
    private Vector3 m_HomePosition;
    private TextMesh m_NameText;
    private TextMesh m_CostText;
    private TextMesh m_LevelText;
    private GuiBehavior m_BuyButton;

    public VillaGui VillaGUI
    {
        set { m_VillaGui = value; }
    }

    void Awake()
    {
        m_HomePosition = transform.position;
        foreach (Transform child in transform)
        {
            switch (child.name)
            {
                case "fixWindowName":
                    m_NameText = child.GetComponent<TextMesh>();
                    break;
                case "fixWindowCost":
                    m_CostText = child.GetComponent<TextMesh>();
                    break;
                case "fixWindowLevel":
                    m_LevelText = child.GetComponent<TextMesh>();
                    break;
                case "fixWindowBuyButton":
                    m_BuyButton = child.GetComponent<GuiBehavior>();
                    m_BuyButton.OnMouseClick = (o) => { OnBuyClicked(); };
                    break;
                case "fixWindowCancelButton":
                    child.GetComponent<GuiBehavior>().OnMouseClick = (o) => { OnCancelClicked(); };
                    break;
            }
        }
        hide();
    }

    // Level 0 shows the upgrade before a design is chosen; a level above 0 previews that design.
    public void showInfo(VillaUpgradeElement upgrade, int level)
    {
        m_Upgrade = upgrade;
        m_Level = level;
        if (level > 0)
            upgrade.fadeInUpgrade(level);

        SetText(m_NameText, upgrade.FixWindowName ?? Singleton<LangManager>.Instance.GetText(upgrade.name));
        SetText(m_CostText, upgrade.Data != null ? upgrade.Data.UpgradeCost.ToString() : string.Empty);
        SetText(m_LevelText, level > 0 ? level.ToString() : string.Empty);

        Utils.SetShown(gameObject, true);
        if (m_BuyButton && m_BuyButton.collider2D)
            m_BuyButton.collider2D.enabled = level > 0;
    }

    // Puts the window on the side of the screen away from the upgrade.
    public void moveOutOfTheWay(VillaUpgradeElement upgrade)
    {
        float side = Mathf.Max(Mathf.Abs(m_HomePosition.x), SIDE_OFFSET);
        float x = upgrade.transform.position.x > 0 ? -side : side;
        transform.position = new Vector3(x, m_HomePosition.y, m_HomePosition.z);
    }

    public void hide()
    {
        m_Upgrade = null;
        m_Level = 0;
        transform.position = m_HomePosition;
        Utils.SetShown(gameObject, false);
    }

    private void OnBuyClicked()
    {
        if (m_Upgrade == null || m_Level <= 0)
            return;

        VillaUpgradeElement upgrade = m_Upgrade;
        if (upgrade.IsChangeable)
            m_VillaGui.ChangeUpgrade(upgrade, m_Level);
        else
            m_VillaGui.BuyUpgrade(upgrade, m_Level);
    }

    private void OnCancelClicked()
    {
        if (m_Upgrade != null)
            m_Upgrade.showUpgrade();
        m_VillaGui.OnCancelFixWindow();
        hide();
    }

    private static void SetText(TextMesh text, string value)
    {
        if (text)
            text.text = value;
    }
}

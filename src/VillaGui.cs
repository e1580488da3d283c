/*
 * Runs the villa upgrade screen. Awake wires the named child buttons to handlers with localized
 * labels, creates the tutorial, confirm and choice menus from prefabs, and may start a one-time
 * welcome tutorial. Start builds a buy button for each upgrade element and brings dependent
 * visuals in line: the extension house and roof follow the main house levels, bought signs follow
 * the signboard level, and the fountain water follows the fountain. Clicking a buy button previews
 * an upgrade through OnHandleMouseEnter, and OnCancelFixWindow undoes that preview. BuyUpgrade and
 * ChangeUpgrade commit levels to the profile as lowercase name plus level, save it and rebuild the
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VillaGui : MonoBehaviour
{
    /// <summary>
    /// Prefab for each buy button that AddBuyButton creates.
    /// </summary>
    public UnityEngine.Object m_VillaUpgradeBuyButtonPrefab;
    /// <summary>
    /// Choice menu prefab; Awake subscribes to its events, and IsChoiceVisible and the buy and
    /// preview paths dereference the instance, so it must be assigned.
    /// </summary>
    public UnityEngine.Object m_VillaUpgradeChoiceMenuPefab;
    /// <summary>
    /// Awake calls into the tutorial instance whenever VillaTutorialSeen is false, so this prefab
    /// is needed on a first visit.
    /// </summary>
    public UnityEngine.Object m_TutorialPrefab;
    public UnityEngine.Object m_ConfirmMenuPrefab;

    VillaSummary m_VillaSummary;
    VillaFixWindow m_VillaFixWindow;
    Tutorial m_Tutorial;
    ChoiceMenu m_ChoiceMenu;
    ConfirmMenu m_ConfirmMenu;

    Transform m_BackButton;
    Transform m_StoreButton;

    /// <summary>
    /// Set only when Awake starts the welcome tutorial; it gates the tutorial callbacks in
    /// BuyUpgrade, OnHandleMouseClick and OnStoreButtonClicked.
    /// </summary>
    bool m_TutorialIsOn = false;
    /// <summary>
    /// Set when a preview has changed the extension pieces, so OnCancelFixWindow knows to restore
    /// them from the stored house levels.
    /// </summary>
    bool m_externVillaHack = false;
    /// <summary>
    /// Set when a signboard preview has changed the sign pieces without saving, so
    /// OnCancelFixWindow restores them.
    /// </summary>
    bool m_signsHack = false;
    /// <summary>
    /// False while a choice menu opened from a buy button is up; buy-button clicks are ignored
    /// until Update sees a mouse release that hits no buy button.
    /// </summary>
    bool m_choiceMenuClosed = true;

    /// <summary>
    /// True when the choice menu currently has a target upgrade.
    /// </summary>
    public bool IsChoiceVisible
    {
        get { return m_ChoiceMenu.Target != null; }
    }

    /// <summary>
    /// Awake runs before Start, so the button list created here is ready when Start calls
    /// SetBuyButtons.
    /// </summary>
    void Awake()
    {
		var lang = LangManager.Instance;

        m_BuyButtons = new List<VillaUpgradeBuyButton>();

        // Children are matched by exact name; a child that is renamed gets no handler, and its
        // field stays null for ToggleStoreMode and ShowStoreButtons to dereference.
        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "villaSummaryWindow":
                    m_VillaSummary = child.GetComponent<VillaSummary>();
                    break;
                case "villaFixWindow":
                    m_VillaFixWindow = child.GetComponent<VillaFixWindow>();
                    // Gives the fix window a reference back to this object.
                    m_VillaFixWindow.VillaGUI = this;
                    break;
                case "villaMapButton":
                    child.GetComponent<GuiBehavior>().OnMouseClick = (o) => { OnMapButtonClicked(); };
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("villaMapButton");
                    break;
                case "villaStoreButton":
                    m_StoreButton = child;
                    child.GetComponent<GuiBehavior>().OnMouseClick = (o) => { OnStoreButtonClicked(); };
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("villaStoreButton");
                    break;
                case "villaBackButton":
                    m_BackButton = child;
                    child.GetComponent<GuiBehavior>().OnMouseClick = (o) => { OnBackButtonClicked(); };
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("villaBackButton");
                    break;
            }
        }

        if (m_TutorialPrefab != null)
        {
            m_Tutorial = (UnityEngine.Object.Instantiate(m_TutorialPrefab) as GameObject).GetComponent<Tutorial>();
        }

        if (m_ConfirmMenuPrefab != null)
        {
            m_ConfirmMenu = (UnityEngine.Object.Instantiate(m_ConfirmMenuPrefab) as GameObject).GetComponentInChildren<ConfirmMenu>();
        }

        if (m_VillaUpgradeChoiceMenuPefab != null)
        {
            m_ChoiceMenu = (UnityEngine.Object.Instantiate(m_VillaUpgradeChoiceMenuPefab) as GameObject).GetComponent<ChoiceMenu>();
            m_ChoiceMenu.VillaBlockChoiceMenu = true;
            // Hiding the choice menu also hides the fix window and brings the buy buttons back.
            m_ChoiceMenu.OnHide += (choice) =>
            {
                m_VillaFixWindow.hide();
                ShowBuyButtons(true);
            };
            // Reads m_ActiveUpgrade when the click fires, so it uses whichever upgrade the last
            // buy-button click or preview set.
            m_ChoiceMenu.OnMouseClick += (choice, level) => { OnHandleChoiceClick(m_ActiveUpgrade, level, true); };
            m_ChoiceMenu.OnMouseEnter += (choice, level) => { };
            m_ChoiceMenu.OnMouseExit += (choice) => { };
        }

        // default menu mode
        ToggleStoreMode(false);

        // once the menu is visited for the first time, show a 'welcome' tutorial.
        var profile = SaveManager.Instance.ProfileData;
        // When money is short, only an info text is shown and the flag stays unset, so the check
        // runs again on the next visit.
        if (!profile.VillaTutorialSeen)
        {
            if (VillaMenu.HasEnoughMoneyForUpgrades())
            {
                m_Tutorial.VillaMenuTutorialStarted();
                m_TutorialIsOn = true;

                profile.VillaTutorialSeen = true;
                SaveManager.Instance.SaveProfile();
            }
            else
            {
                m_Tutorial.ShowInfo("tut_villa_3");
            }
        }

        // set the music
        AudioManager.Instance.SetMusic("mm_music", 2);
    }

    /// <summary>
    /// ToggleStoreMode(false) in Awake has already run; ShowStoreButtons here then deactivates both
    /// the store and back buttons and shows the buy buttons. Extension and sign levels are
    /// rewritten and saved from the main house and signboard levels.
    /// </summary>
    void Start()
    {
        SetBuyButtons();
        ShowStoreButtons();
        SetExtensionRoof(true);
        SetExtensionHouse(true);
        SetFountainWater();
        SetAllSigns(GetUpgradeLevel("villaUpSignBoard"), true);
    }

    /// <summary>
    /// Escape always leaves for the level menu.
    /// </summary>
    void Update()
    {
        var raycastManager = SortedRaycastManager.Instance;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnMapButtonClicked();
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release that lands on any buy button returns early and leaves the closed flag as
            // it is, so only a click elsewhere marks the choice menu closed again.
            foreach (VillaUpgradeBuyButton buyButton in m_BuyButtons)
            {
                if (raycastManager.InteractWith(buyButton.gameObject))
                {
                    return;
                }
            }

            m_choiceMenuClosed = true;
        }
    }

    /// <summary>
    /// Also runs after each buy or change. Every element first shows its current level.
    /// </summary>
    void SetBuyButtons()
    {
        foreach (VillaUpgradeElement villaUpgrade in VillaUpgradeElement.AllUpgrades)
        {
            villaUpgrade.fadeInUpgrade(villaUpgrade.UpgradeLevel);

            // The extension house has no button of its own; its level follows the roof through
            // SetExtensionRoof.
            if (villaUpgrade.name == "villaUpExtensionB")
                continue;

            // A button already among the element's children is refreshed instead of a new one
            // being added.
            var buyButton = villaUpgrade.GetComponentInChildren<VillaUpgradeBuyButton>();
            if (buyButton != null)
            {
                RefreshBuyButton(buyButton);
            }
            else
            {
                AddBuyButton(villaUpgrade);
            }
        }
    }

    void OnCloseChoiceMenu()
    {
        m_choiceMenuClosed = true;
    }

    /// <summary>
    /// Adds a button only when every filter below passes; each failed filter returns with no
    /// button.
    /// </summary>
    void AddBuyButton(VillaUpgradeElement villaUpgrade)
    {
		var lang = LangManager.Instance;

        var upgradeData = BalanceManager.Instance.GetVillaData(villaUpgrade.gameObject);
        // Indexes Upgrades[0], so the element needs at least one entry in Upgrades.
        var upgradeChildData = BalanceManager.Instance.GetVillaData(villaUpgrade.Upgrades[0].gameObject); //Child data for upgradeRequiement
        var profile = SaveManager.Instance.ProfileData;

        if (upgradeData == null)
        {
            return;
        }

        // A zero cost borrows the child's cost and writes it into the parent's data object, so
        // later reads see it too. For example, a parent cost of 0 with a child cost of 500 becomes
        // 500.
        if (upgradeData.UpgradeCost == 0)
            upgradeData.UpgradeCost = upgradeChildData.UpgradeCost;

        // Unaffordable and bought upgrades get no button unless they are changeable.
        if (upgradeData.UpgradeCost > profile.VillaMoneyAmount && villaUpgrade.IsChangeable == false)
        {
            return;
        }

        if (villaUpgrade.IsBought && villaUpgrade.IsChangeable == false)
        {
            return;
        }


        // Change: Villa should only upgrade if you have a roof (new level more designs with higher roofs)
        if (villaUpgrade.name == "villaUpExtensionA" && villaUpgrade.UpgradeLevel > 0)
        {
            return;
        }

        if (villaUpgrade.name == "villaUpBillboard" && villaUpgrade.UpgradeLevel > 0)
        {
            return;
        }

        if (villaUpgrade.name == "villaUpFlags" && villaUpgrade.UpgradeLevel > 0)
        {
            return;
        }

        if (villaUpgrade.name == "villaUpSmallSign" && villaUpgrade.UpgradeLevel > 0)
        {
            return;
        }


        VillaUpgradeElement upgradeRequiredElement = null;
        // The requirement name comes from the element's own data, or from its first child's data
        // when its own is empty.
        if (!string.IsNullOrEmpty(upgradeData.UpgradeRequirement))
        {
            //The parent to this element have missing upgrade data, because it doesn't know it's requirement..
            upgradeRequiredElement = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeData.UpgradeRequirement);
        }else{
            upgradeRequiredElement = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeChildData.UpgradeRequirement);
        }

        // A requirement that names a known element that is not yet bought blocks the button.
        if(upgradeRequiredElement != null && upgradeRequiredElement.IsBought == false)
        {
            return;
        }

        // check if upgrade is locked behind some other requierment
        if (string.IsNullOrEmpty(upgradeData.UpgradeRequirement) || profile.HasUpgrade(upgradeData.UpgradeRequirement.ToLower()))
        {
            // The localized name goes onto the element for the fix window to show.
            string upgradeName = lang.GetText(villaUpgrade.gameObject.name);
            villaUpgrade.FixWindowName = upgradeName;

            var btnObj = UnityEngine.Object.Instantiate(m_VillaUpgradeBuyButtonPrefab) as GameObject;
            VillaUpgradeBuyButton buyButton = btnObj.GetComponent<VillaUpgradeBuyButton>();
            buyButton.Upgrade = villaUpgrade;

            buyButton.OnMouseClick = (o) =>
            {
                // Clicks are ignored while the confirm menu is up or while a choice menu from an
                // earlier click is still open.
                if (m_ConfirmMenu.Visible == false)
                {
                    if (m_choiceMenuClosed == false)
                    {
                        return;
                    }
                    m_ActiveUpgrade = villaUpgrade;

                    if (villaUpgrade.name == "villaUpBillboard" 
                        || villaUpgrade.name == "villaUpFlags" 
                        || villaUpgrade.name == "villaUpSmallSign")
                    {
                        // Sign pieces preview at the current signboard level.
                        int signLevel = GetUpgradeLevel("villaUpSignBoard");
                        OnHandleMouseEnter(villaUpgrade, signLevel, false);

                    }
                    else if (villaUpgrade.name == "villaUpExtensionA")
                    {
                        // The extension roof previews at the house base level, and the extension
                        // house is reset to the roof level, since they take their levels from the
                        // main house.
                        int houseLevel = GetUpgradeLevel("villaUpHouseBase");
                        int roofLevel = GetUpgradeLevel("villaUpHouseRoof");

                        // Can not cache as we add houses to the roof from assets in editor: name changes. 
                        var roof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionB");
                        OnHandleMouseEnter(villaUpgrade, houseLevel, false);
                        roof.fadeInUpgrade(roofLevel);
                    }
                    else if (villaUpgrade.HasChoice == true)
                    {
                        // Choice upgrades open the choice menu instead of previewing directly. The
                        // fix window starts on level 0 and is moved aside, and the choice menu
                        // counts as open.
                        m_ChoiceMenu.ShowWithPositionCheck(villaUpgrade, true, villaUpgrade.Upgrades.Length, villaUpgrade.UpgradeLevel, villaUpgrade.name);
                        
                        m_VillaFixWindow.showInfo(villaUpgrade, 0);
                        m_choiceMenuClosed = false;
                        m_VillaFixWindow.moveOutOfTheWay(villaUpgrade);
                    }
                    else
                    {
                        // Plain upgrades preview level 1.
                        OnHandleMouseEnter(villaUpgrade, 1, false);
                    }

                    ShowBuyButtons(false);
                }
            };

            buyButton.OnMouseEnter = (o) =>
            {
            };

            buyButton.OnMouseExit = (o) =>
            {
               
            };

            // Only listed buttons are shown or hidden by ShowBuyButtons and checked by Update.
            m_BuyButtons.Add(buyButton);
        }
    }

    /// <summary>
    /// While extension A is bought (level above 0), extension B takes the HouseRoof level;
    /// otherwise it drops to 0. For example, roof level 3 gives B level 3. With save false it only
    /// changes the visuals.
    /// </summary>
    void SetExtensionRoof(bool save = false)
    {
        VillaUpgradeElement extensionRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionA");
        VillaUpgradeElement extensionHouse = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionB");

        if (extensionRoof.UpgradeLevel > 0)
        {
            int roofLevel = GetUpgradeLevel("villaUpHouseRoof");
            if (save)
            {
                extensionHouse.UpgradeLevel = roofLevel;
            }
            extensionHouse.fadeInUpgrade(roofLevel);
        }
        else
        {
            if (save)
            {
                extensionHouse.UpgradeLevel = 0;
            }
            extensionHouse.fadeInUpgrade(0);
        }
    }

    /// <summary>
    /// While extension A is bought, it takes the HouseBase level and fades in to it; otherwise it
    /// is set to 0. Because this writes A's level, the result depends on A's level at the time of
    /// the call.
    /// </summary>
    void SetExtensionHouse(bool save = false)
    {
        VillaUpgradeElement extensionRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionA");

        if (extensionRoof.UpgradeLevel > 0)
        {
            int houseLevel = GetUpgradeLevel("villaUpHouseBase");
            if (save)
            {
                extensionRoof.UpgradeLevel = houseLevel;
            }
            extensionRoof.fadeInUpgrade(houseLevel);
        }
        else
        {
            if (save)
            {
                extensionRoof.UpgradeLevel = 0;
            }
            extensionRoof.fadeInUpgrade(0);
        }
    }

    /// <summary>
    /// Only sign pieces already bought (level above 0) follow the level; unbought ones stay as they
    /// are. For example, signboard 3 moves a billboard at 1 to 3 but leaves flags at 0. Previews
    /// pass save false; committed paths pass true.
    /// </summary>
    void SetAllSigns(int level, bool save = false)
    {
        var billboard = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard");
        var flags = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags");
        var smallSign = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign");

        if (billboard.UpgradeLevel > 0)
        {            
            billboard.fadeInUpgrade(level);
        }

        if (flags.UpgradeLevel > 0)
        {
            flags.fadeInUpgrade(level);
        }

        if (smallSign.UpgradeLevel > 0)
        {
            smallSign.fadeInUpgrade(level);
        }

        if (save)
        {
            if (billboard.UpgradeLevel > 0)
            {
                billboard.UpgradeLevel = level;
            }

            if (flags.UpgradeLevel > 0)
            {
                flags.UpgradeLevel = level;
            }
            if (smallSign.UpgradeLevel > 0)
            {
                smallSign.UpgradeLevel = level;
            }
        }
    }


    /// <summary>
    /// GameObject.Find returns only active objects, so the water object must be active for its
    /// renderer to be toggled.
    /// </summary>
    void SetFountainWater()
    {
        if (GetUpgradeLevel("villaUpFountain") > 0)
        {
            GameObject fountainWater = GameObject.Find("villaFountainWater");
            fountainWater.renderer.enabled = true;
        }
        else
        {
            GameObject fountainWater = GameObject.Find("villaFountainWater");
            fountainWater.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Returns the first element with the exact name; a missing name throws a
    /// NullReferenceException.
    /// </summary>
    int GetUpgradeLevel(string name)
    {
        var upgrade = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == name);
        return upgrade.UpgradeLevel;
    }

    /// <summary>
    /// Removed buttons are only hidden and dropped from the list, not destroyed, so ShowBuyButtons
    /// no longer turns them back on.
    /// </summary>
    void RefreshBuyButton(VillaUpgradeBuyButton buyButton)
    {
        VillaUpgradeElement upgrade = buyButton.Upgrade;
        SaveData profile = SaveManager.Instance.ProfileData;

        // Change: Villa should only upgrade if you have a roof (new level more designs with higher roofs)
        if (upgrade.name == "villaUpExtensionA"
            || upgrade.name == "villaUpBillboard"
            || upgrade.name == "villaUpFlags"
            || upgrade.name == "villaUpSmallSign")
        {
            // The one-time items lose their button as soon as they are bought.
            if (upgrade.IsBought == true)
            {
                m_BuyButtons.Remove(buyButton);
                buyButton.show(false);
                return;
            }
        }

        // Changeable upgrades always keep their button; others lose it when bought or when the
        // cost exceeds the money held.
        if (upgrade.IsChangeable == true)
        {
            buyButton.Upgrade = upgrade;
        }
        else if (upgrade.IsBought == true || upgrade.Data.UpgradeCost > profile.VillaMoneyAmount)
        {
            m_BuyButtons.Remove(buyButton);
            buyButton.show(false);
        }
    }

    /// <summary>
    /// The store and back buttons are shown and clickable in opposite states; the buy buttons show
    /// only in store mode.
    /// </summary>
    void ToggleStoreMode(bool isTrue)
    {
        foreach (Renderer renderer in m_StoreButton.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = !isTrue;
        }

        foreach (Renderer renderer in m_BackButton.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = isTrue;
        }

        m_StoreButton.collider2D.enabled = !isTrue;
        m_BackButton.collider2D.enabled = isTrue;
        ShowBuyButtons(isTrue);
    }

    public void ShowBuyButtons(bool isTrue)
    {
        foreach (VillaUpgradeBuyButton buyButton in m_BuyButtons)
        {
            buyButton.show(isTrue);
        }
    }

	/// <summary>
	/// Toggles only the colliders, so the buttons stay visible but take no clicks.
	/// </summary>
	public void SetBuyButtonsActive(bool active)
	{
		foreach (VillaUpgradeBuyButton buyButton in m_BuyButtons)
		{
			buyButton.collider2D.enabled = active;
		}
	}

    /// <summary>
    /// Deactivates both the store and back buttons and their colliders and leaves the buy buttons
    /// showing; Start and every buy or change end in this state.
    /// </summary>
    public void ShowStoreButtons()
    {
        m_StoreButton.gameObject.SetActive(false);
        m_BackButton.gameObject.SetActive(false);

        m_StoreButton.collider2D.enabled = false;
        m_BackButton.collider2D.enabled = false;

        ShowBuyButtons(true);
    }

    public void BuyUpgrade(VillaUpgradeElement upgrade, int level)
    {
        m_ChoiceMenu.Hide();

        // Bails when the cost is greater than the balance, as the buy button filter in AddBuyButton
        // and RefreshBuyButton does, so exactly the money held buys it.
        if (upgrade.Data.UpgradeCost > SaveManager.Instance.ProfileData.VillaMoneyAmount)
        {
            return;
        }

        // For extension A, the extension house takes the roof level before A's own level is set.
        if (upgrade.gameObject.name == "villaUpExtensionA")
        {
            int upgradeHouseLevel = GetUpgradeLevel("villaUpHouseRoof");

            var houseExtension = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionB");

            houseExtension.UpgradeLevel = upgradeHouseLevel;
        }        
        else if (upgrade.gameObject.name == "villaUpSignBoard")
        {
            SetAllSigns(level, true);
        }
        upgrade.UpgradeLevel = level;        
        
        SaveData profile = SaveManager.Instance.ProfileData;
        // Records the purchase as lowercase name plus level; villaUpFountain at level 2 becomes
        // "villaupfountain2".
        profile.AddUpgrade(upgrade.name.ToLower() + level.ToString());
        profile.VillaMoneyAmount -= upgrade.Data.UpgradeCost;
        m_VillaSummary.Cash = profile.VillaMoneyAmount;
        profile.TrophyVillaUpgrades++;

        #region platform

        SocialManager.Instance.ReportAchievement("trophyRealVilla", 1);

        // The achievement is reported on every purchase; the trophy tiers unlock only on exactly
        // the 1st, 20th and 40th upgrade.
        switch (profile.TrophyVillaUpgrades)
        {
            case 1:
                profile.UnlockTrophy("trophyRealVilla", 1);
                break;
            case 20:
                profile.UnlockTrophy("trophyRealVilla", 2);
                break;
            case 40:
                profile.UnlockTrophy("trophyRealVilla", 3);
                break;
        }

        #endregion

        // The profile is saved before the buttons are rebuilt, so the rebuild sees the new money
        // and levels.
        SaveManager.Instance.SaveProfile();
        AudioManager.Instance.PlayFX("mm_buy_villa_part", upgrade.transform.position);

        // Buttons are rebuilt after the money is deducted, so upgrades that are now unaffordable
        // lose their buttons.
        SetBuyButtons();
        ShowBuyButtons(true);
        ShowStoreButtons();
        if (upgrade.name == "villaUpFountain")
        {
            SetFountainWater();
        }

        m_VillaFixWindow.hide();
        m_ActiveUpgrade = null;

        if (m_TutorialIsOn)
        {
            m_Tutorial.VillaMenuTutorialOnBuy();
        }

        if (upgrade.Data.UpgradeControlling.Length > 0)
        {
            BuyControlledUpgrades(upgrade);
        }

        // When the tutorial started in Awake, the seen flag is already true, so this runs only
        // after the short-money path in Awake.
        if (profile.VillaTutorialSeen == false)
        {
            m_Tutorial.VillaMenuTutorialOnBuyButton();
        }
    }

    /// <summary>
    /// Swaps the recorded key without charging money; going from level 1 to 3 removes "name1" and
    /// adds "name3".
    /// </summary>
    public void ChangeUpgrade(VillaUpgradeElement upgrade, int level)
    {
        m_ChoiceMenu.Hide();

        int previousUpgrade = upgrade.UpgradeLevel;
        upgrade.UpgradeLevel = level;

        SaveData profile = SaveManager.Instance.ProfileData;
        profile.RemoveUpgrade(upgrade.name.ToLower() + previousUpgrade.ToString());
        profile.AddUpgrade(upgrade.name.ToLower() + level.ToString());

        SaveManager.Instance.SaveProfile();

        SetBuyButtons();
        ShowBuyButtons(true);
        ShowStoreButtons();
        m_VillaFixWindow.hide();
        m_ActiveUpgrade = null;

        // Sign pieces are synced after the buttons are rebuilt and take the new signboard level.
        if (upgrade.name == "villaUpSignBoard")
        {
            SetAllSigns(level, true);
        }

        if (upgrade.Data.UpgradeControlling.Length > 0)
        {
            BuyControlledUpgrades(upgrade);
        }
    }

    /// <summary>
    /// Each controlled element that is found and already bought takes this upgrade's level; names
    /// that do not match and unbought elements are skipped.
    /// </summary>
    void BuyControlledUpgrades(VillaUpgradeElement upgrade)
    {
        foreach (string upgradeName in upgrade.Data.UpgradeControlling)
        {
            var up = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == upgradeName);

            if (up != null && up.UpgradeLevel > 0)
            {
                up.fadeInUpgrade(upgrade.UpgradeLevel);
                up.UpgradeLevel = upgrade.UpgradeLevel;
            }
        }
    }

    /// <summary>
    /// Previews are applied before the early return below, so they take effect even when the fix
    /// window is not updated.
    /// </summary>
    void OnHandleMouseEnter(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
    {
        ShowBuyButtons(false);

        // Extension visuals preview alongside the main house or roof without saving, and the flag
        // is set so cancelling can restore them.
        if (upgrade.name == "villaUpHouseBase")
        {
            VillaUpgradeElement ex = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionA");
            if (ex.UpgradeLevel > 0)
            {
                ex.fadeInUpgrade(level);
                m_externVillaHack = true;
            }
        }
        if (upgrade.name == "villaUpHouseRoof")
        {
            var ex = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionB");
            if (ex.UpgradeLevel > 0)
            {
                ex.fadeInUpgrade(level);
                m_externVillaHack = true;
            }
        }

        if (upgrade.name == "villaUpSignBoard")
        {
            SetAllSigns(level);
            m_signsHack = true;
        }

        // While the confirm menu is up, or the choice menu targets a different upgrade, the active
        // upgrade and the fix window stay as they are.
        if (m_ConfirmMenu.Visible || (m_ChoiceMenu.Target != null && m_ChoiceMenu.Target != upgrade))
        {
            return;
        }

        m_ActiveUpgrade = upgrade;
        m_VillaFixWindow.showInfo(m_ActiveUpgrade, level);
    }

    /// <summary>
    /// Restores the extension and sign visuals from the saved levels and clears the preview flags.
    /// </summary>
    public void OnCancelFixWindow()
    {
        m_ChoiceMenu.Hide();

        if (m_externVillaHack)
        {
            SetExtensionHouse(true);
            SetExtensionRoof(true);
            m_externVillaHack = false;
        }

        if (m_signsHack)
        {
            SetAllSigns(GetUpgradeLevel("villaUpSignBoard"), true);
            m_signsHack = false;
        }
    }

    void OnHandleChoiceClick(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
    {
        // hack for element that is not always first in list
        if (upgrade.name == "villaUpBillboard" 
            || upgrade.name == "villaUpFlags" 
            || upgrade.name == "villaUpSmallSign") 
        {
            // Sign pieces preview one level above the signboard; signboard 2 previews level 3.
            int signLevel = GetUpgradeLevel("villaUpSignBoard");
            OnHandleMouseEnter(upgrade, signLevel + 1, false);
        
        } else if (upgrade.name == "villaUpExtensionA") {
            int houseLevel = GetUpgradeLevel("villaUpHouseBase");
            OnHandleMouseEnter(upgrade, houseLevel, false);
            // Set here as well, so cancelling restores the extension visuals.
            m_externVillaHack = true;
        } else {
            OnHandleMouseEnter(upgrade, level, false);
        }
    }

    void OnHandleMouseClick(VillaUpgradeElement upgrade, int level, bool isChoiceMenuButton)
    {
        // Returns when the cost is equal to or greater than the money held, so the cost must be
        // strictly lower.
        if (upgrade.Data.UpgradeCost >= SaveManager.Instance.ProfileData.VillaMoneyAmount)
        {
            return;
        }

        m_ActiveUpgrade = upgrade;

        // Choice levels arrive one higher than the element's levels, so level 2 fades in element
        // level 1.
        if (upgrade.HasChoice == true)
        {
            upgrade.fadeInUpgrade(level - 1);
        }

        if (m_ActiveUpgrade.IsBought == false)
        {
            // The yes callback buys with m_ActiveUpgrade as it stands at that moment; no hides the
            // menu and fades the preview out.
            m_ConfirmMenu.setConfirmMenu(LangManager.Instance.GetTextWithNewLines("areYouSureYouWantToBuyThisUpgrade"), 
                (menu) => 
                {
                    BuyUpgrade(m_ActiveUpgrade, level);
                    m_ConfirmMenu.hide();
                },
                (menu) =>
                {
                    m_ConfirmMenu.hide();
                    upgrade.fadeOutUpgrade();
                });
			
			m_ConfirmMenu.show();
        }
        else if (m_ActiveUpgrade.IsChangeable == true)
        {
            // A bought, changeable upgrade changes at once with no confirmation, using level - 1.
            ChangeUpgrade(upgrade, level - 1);
        }

        if (m_TutorialIsOn)
        {
            m_Tutorial.VillaMenuTutorialOnBuyButton();
        }
    }

    /// <summary>
    /// Switches to store mode and advances the tutorial when it is running.
    /// </summary>
    void OnStoreButtonClicked()
    {
        ToggleStoreMode(true);
        if (m_TutorialIsOn)
        {
            m_Tutorial.VillaMenuTutorialOnStoreButton();
        }
    }

    void OnMapButtonClicked()
    {
        Application.LoadLevel("levelMenu");
    }

    /// <summary>
    /// Leaves store mode and closes any open fix window.
    /// </summary>
    void OnBackButtonClicked()
    {
        ToggleStoreMode(false);
        m_VillaFixWindow.hide();
    }

    /// <summary>
    /// Created in Awake; entries are added by AddBuyButton and removed by RefreshBuyButton.
    /// </summary>
    List<VillaUpgradeBuyButton> m_BuyButtons;
    /// <summary>
    /// Set by buy-button clicks and previews and cleared after a buy or change; the choice-menu
    /// click handler reads it.
    /// </summary>
    VillaUpgradeElement m_ActiveUpgrade;

    int m_HouseBaseLevel;
    int m_HouseRoofLevel;
}

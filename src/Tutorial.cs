using UnityEngine;

/// <summary>
/// The tutorial's info box: it shows a text of the lang table (the box's own sprite and its
/// TextMesh child) until the player clicks, and may point with its TutorialArrow child. It leads
/// the villa tutorial and the plant step of level a02. Tutorials are skipped when the player has
/// turned them off.
/// </summary>
public class Tutorial : Singleton<Tutorial>
{
    private TextMesh m_InfoText;
    private TutorialArrow m_Arrow;
    private string m_Info;
    private int m_InfoFrame;
    // 0: no villa tutorial, 1: welcome shown, 2: store open, 3: buy button pressed.
    private int m_VillaStep;

    public bool Shown
    {
        get { return m_Info != null; }
    }

    // The lang id of the info shown, null when none.
    public string CurrentInfo
    {
        get { return m_Info; }
    }

    public bool IsTutorialSkipped
    {
        get { return !Singleton<SaveManager>.Instance.AreTutorialsOn; }
    }

    public override void Awake()
    {
        base.Awake();
        m_InfoText = GetComponentInChildren<TextMesh>();
        m_Arrow = GetComponentInChildren<TutorialArrow>();
        HideInfo();
    }

    // A click after the frame the info came in closes it.
    private void Update()
    {
        if (Shown && Time.frameCount > m_InfoFrame && Input.GetMouseButtonUp(0))
            HideInfo();
    }

    public void ShowInfo(string id)
    {
        m_Info = id;
        m_InfoFrame = Time.frameCount;
        if (m_InfoText)
            m_InfoText.text = Singleton<LangManager>.Instance.GetTextWithNewLines(id);
        SetInfoVisible(true);
    }

    private void HideInfo()
    {
        m_Info = null;
        SetInfoVisible(false);
    }

    private void SetInfoVisible(bool visible)
    {
        if (renderer)
            renderer.enabled = visible;
        if (m_InfoText)
            Utils.SetVisible(m_InfoText.gameObject, visible);
    }

    // Level a02: the first plant type was chosen; the info asks for the second one and the arrow
    // points at its button, while the choice menu stays open.
    public void PlantTutorialA02Hack()
    {
        ShowInfo("tut_a02_plant");
        ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;
        if (m_Arrow && menu && menu.Buttons != null && menu.Buttons.Length > 1)
            m_Arrow.show(menu.Buttons[1].transform.position, "N", null);
    }

    // Level a02: the second type was chosen, so the step is over.
    public void CustomArrowA02Hack()
    {
        if (m_Arrow)
            m_Arrow.hide();
        HideInfo();
    }

    public void VillaMenuTutorialStarted()
    {
        m_VillaStep = 1;
        ShowInfo("tut_villa_1");
    }

    public void VillaMenuTutorialOnStoreButton()
    {
        if (m_VillaStep != 1)
            return;
        m_VillaStep = 2;
        ShowInfo("tut_villa_2");
    }

    public void VillaMenuTutorialOnBuyButton()
    {
        if (m_VillaStep == 0 || m_VillaStep == 3)
            return;
        m_VillaStep = 3;
        ShowInfo("tut_villa_4");
    }

    // The first upgrade is bought: the villa tutorial ends.
    public void VillaMenuTutorialOnBuy()
    {
        if (m_VillaStep == 0)
            return;
        m_VillaStep = 0;
        ShowInfo("tut_villa_5");
    }
}

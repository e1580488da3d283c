/*
 * Awake looks among the menu's direct children for the text and the two buttons, wires each button
 * to whichever callback setConfirmMenu stored last, and then hides the menu. show and hide set
 * both the Visible flag and the object's shown state, and each callback is handed the menu itself.
 */
using System;
using UnityEngine;

/// <summary>
/// A yes/no question. Children: "confirmText" (TextMesh), "confirmYesButton" and
/// "confirmNoButton" (GuiBehavior). Hidden, it takes no clicks.
/// </summary>
public class ConfirmMenu : MonoBehaviour
{
    private TextMesh m_Text;
    private Action<ConfirmMenu> m_OnYes;
    private Action<ConfirmMenu> m_OnNo;
    private bool m_Visible;

    public bool Visible
    {
        get { return m_Visible; }
    }

    void Awake()
    {
        foreach (Transform child in transform)
        {
            switch (child.name)
            {
                case "confirmText":
                    m_Text = child.GetComponent<TextMesh>();
                    break;
                case "confirmYesButton":
                    // The handler reads m_OnYes when the click happens, not when it is wired, so
                    // each setConfirmMenu call swaps the callbacks without rewiring. A null
                    // callback makes the click do nothing.
                    child.GetComponent<GuiBehavior>().OnMouseClick = (o) => { if (m_OnYes != null) m_OnYes(this); };
                    break;
                case "confirmNoButton":
                    child.GetComponent<GuiBehavior>().OnMouseClick = (o) => { if (m_OnNo != null) m_OnNo(this); };
                    break;
            }
        }
        hide();
    }

    public void setConfirmMenu(string text, Action<ConfirmMenu> onYes, Action<ConfirmMenu> onNo)
    {
        // Without a "confirmText" child that holds a TextMesh, the text is dropped, but the
        // callbacks are still stored.
        if (m_Text)
            m_Text.text = text;
        m_OnYes = onYes;
        m_OnNo = onNo;
    }

    public void show()
    {
        SetShown(true);
    }

    public void hide()
    {
        SetShown(false);
    }

    private void SetShown(bool shown)
    {
        m_Visible = shown;
        Utils.SetShown(gameObject, shown);
    }
}

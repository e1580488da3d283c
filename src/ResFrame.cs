using System.Collections;
using UnityEngine;

/// <summary>
/// The frame of one resource in the level's interface: its TextMesh child shows the count, and it
/// blinks while the resource is missing.
/// </summary>
public class ResFrame : MonoBehaviour
{
    private const float BLINK_TIME = 0.25f;

    public ResourceType m_ResourceType;

    private TextMesh m_Label;
    private int m_BlinkId;

    public string LabelCount
    {
        set
        {
            if (!m_Label)
                m_Label = GetComponentInChildren<TextMesh>();
            if (m_Label)
                m_Label.text = value;
        }
    }

    // Toggles the frame's visibility until StopBlink; a newer Blink replaces a running one.
    public IEnumerator Blink()
    {
        int blinkId = ++m_BlinkId;
        bool visible = true;
        while (blinkId == m_BlinkId)
        {
            visible = !visible;
            Utils.SetVisible(gameObject, visible);
            yield return new WaitForSeconds(BLINK_TIME);
        }
    }

    public void StopBlink()
    {
        m_BlinkId++;
        Utils.SetVisible(gameObject, true);
    }
}
